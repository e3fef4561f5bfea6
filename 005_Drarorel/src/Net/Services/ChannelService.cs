/*
 * Client side of the server's "Channel" calls: connecting and pairing accounts, user state,
 * listener lists, messages, push notifications and notification tokens. Every method forwards a
 * remote method name and its arguments to the inherited Invoke. PriorityConnect is the exception:
 * it uses PriorityInvoke and adds request headers and a synchronous switch. Methods declared void
 * discard what Invoke returns, so their callers learn the outcome only through the completion
 * handler.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Channels;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Channels.Services;
using Drarorel.Multiplayer.Users;
using PlatformType = Drarorel.Multiplayer.Users.PlatformType;
using Drarorel.Principal;
using Drarorel.Runtime.Services;

namespace Drarorel.Net.Services
{
    // The global State enum (ball motion) would hide the user state.
    using State = Drarorel.Multiplayer.Users.State;
	public class ChannelService : ServiceBase, IChannelService
	{
		#region Constructors


		public ChannelService() : base() {
        }
        #endregion


        #region Connect


        /// <summary>
        /// TUser is the concrete user type built from the reply. The identifier and the context go
        /// out in that order.
        /// </summary>
        public ConnectResult<TUser> Connect<TUser>(NetworkIdentifier nid, ConnectSettingsContext context, CompletionHandler<ConnectResult<TUser>> completionHandler = null) where TUser : UserModel, new() {
            return this.Invoke<ConnectResult<TUser>>("Channel.Connect", completionHandler, nid, context);
        }
        #endregion


        #region PriorityConnect


        /// <summary>
        /// Same remote method as Connect. The headers and the synchronous switch are passed ahead
        /// of the handler.
        /// </summary>
        public ConnectResult<TUser> PriorityConnect<TUser>(HeaderTable headers, bool synchronous, NetworkIdentifier nid, ConnectSettingsContext context, CompletionHandler<ConnectResult<TUser>> completionHandler = null) where TUser : UserModel, new() {
            return this.PriorityInvoke<ConnectResult<TUser>>("Channel.Connect", headers, synchronous, completionHandler, nid, context);
        }
        #endregion


        #region Pair


        /// <summary>
        /// Sends no arguments; the outcome arrives only through the handler.
        /// </summary>
        public void Pair(CompletionHandler<NullObject> completionHandler = null) {
            this.Invoke<NullObject>("Channel.Pair", completionHandler);
        }
        #endregion


        #region CreateAccountRef


        public void CreateAccountRef(NetworkIdentifier nid, CompletionHandler<NullObject> completitionHandler = null) {
            this.Invoke<NullObject>("Channel.CreateAccountRef", completitionHandler, nid);
        }
        #endregion


        #region Disconnect


        public void Disconnect(CompletionHandler<NullObject> completionHandler = null) {
            this.Invoke<NullObject>("Channel.Disconnect", completionHandler);
        }
        #endregion


        #region SetState


        /// <summary>
        /// UserModel.SetState calls this with a null handler before it updates the local copy.
        /// </summary>
        public void SetState(State state, CompletionHandler<NullObject> completionHandler = null) {
            this.Invoke<NullObject>("Channel.SetState", completionHandler, state);
        }
        #endregion


        #region GetState


        /// <summary>
        /// Asks for the state of the user with the given ID.
        /// </summary>
        public State GetState(long userID, CompletionHandler<State> completionHandler = null) {
            return this.Invoke<State>("Channel.GetState", completionHandler, userID);
        }
        #endregion


        #region RemoveListeners


        /// <summary>
        /// Listener calls come in pairs: one takes an explicit list of user IDs, the other targets
        /// the user's friends and sends no arguments.
        /// </summary>
        public void RemoveListeners(Collection<long> userIDs, CompletionHandler<NullObject> completionHandler = null) {
            this.Invoke<NullObject>("Channel.RemoveListeners", completionHandler, userIDs);
        }
        #endregion


        #region RemoveListenersFromFriends


        public void RemoveListenersFromFriends(CompletionHandler<NullObject> completionHandler = null) {
            this.Invoke<NullObject>("Channel.RemoveListenersFromFriends", completionHandler);
        }
        #endregion


        #region SendMessage


        public SendMessageResult SendMessage(long toUserID, MessageType type, short identifier, Unknown data, CompletionHandler<SendMessageResult> completionHandler = null) {
            // Arguments go out in the order recipient, message type, identifier, data.
            return this.Invoke<SendMessageResult>("Channel.SendMessage", completionHandler, toUserID, type, identifier, data);
        }
        #endregion


        #region SendNotification


        public SendNotificationResult SendNotification(long toUserID, short identifier, SendNotificationState pushNotificationState, Unknown payload, CompletionHandler<SendNotificationResult> completionHandler = null) {
            // Arguments go out in the order recipient, identifier, push notification state,
            // payload.
            return this.Invoke<SendNotificationResult>("Channel.SendNotification", completionHandler, toUserID, identifier, pushNotificationState, payload);
        }
        #endregion


        #region SetListeners


        public void SetListeners(Collection<long> userIDs, CompletionHandler<NullObject> completionHandler = null) {
            this.Invoke<NullObject>("Channel.SetListeners", completionHandler, userIDs);
        }
        #endregion


        #region SetListenersToFriends


        public void SetListenersToFriends(CompletionHandler<NullObject> completionHandler = null) {
            this.Invoke<NullObject>("Channel.SetListenersToFriends", completionHandler);
        }
        #endregion


        #region SetNotificationToken


        public void SetNotificationToken(long guestID, PlatformType platform, string token, CompletionHandler<NullObject> completionHandler = null) {
            // Sends the guest ID with the platform and token, in that order.
            this.Invoke<NullObject>("Channel.SetNotificationToken", completionHandler, guestID, platform, token);
        }
        #endregion
    }
}
