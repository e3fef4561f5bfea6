using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using System;
using Drarorel.Multiplayer.Users;
using PlatformType = Drarorel.Multiplayer.Users.PlatformType;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Principal;

namespace Drarorel.Multiplayer.Channels.Services
{
    // The global State enum (ball motion) would hide the user state.
    using State = Drarorel.Multiplayer.Users.State;
    /// <summary>
    /// Channel operations: connecting, presence state, listeners, messages, notifications and push
    /// tokens.
    /// </summary>
    public interface IChannelService : IService, IPoolable, IDisposable
    {
        /// <summary>
        /// <para>Get account, settings.</para>
        /// </summary>
        /// <typeparam name="TUser">The user object.</typeparam>
        /// <param name="context">Connect context.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>User object with principal and settings.</returns>
        ConnectResult<TUser> Connect<TUser>(NetworkIdentifier nid, ConnectSettingsContext context, CompletionHandler<ConnectResult<TUser>> completionHandler = null) where TUser : UserModel, new();

        /// <summary>
        /// <para>
        /// Disconnect from the channel.</para>
        /// </summary>
        /// <returns>Empty parameters object.</returns>
        void Disconnect(CompletionHandler<NullObject> completionHandler = null);

        /// <summary>
        /// <para>
        /// Update user's state.</para>
        /// </summary>
        /// <param name="completionHandler">Callback object.</param>
        void SetState(State state, CompletionHandler<NullObject> completionHandler = null);

        /// <summary>
        /// <para>
        /// Retrieve user's sate.</para>
        /// </summary>
        /// <param name="userID">IDs of user for retrieving actual state.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>Actual user's state.</returns>
        State GetState(long userID, CompletionHandler<State> completionHandler = null);

        /// <summary>
        /// <para>
        /// Removes specified user's from changes panel.</para>
        /// </summary>
        /// <param name="userIDs">User's IDs.</param>
        /// <param name="completionHandler">Callback object.</param>
        void RemoveListeners(Collection<long> userIDs, CompletionHandler<NullObject> completionHandler = null);

        /// <summary>
        /// <para>
        /// Removes all user's from changes panel.</para>
        /// </summary>
        /// <param name="completionHandler">Callback object.</param>
        void RemoveListenersFromFriends(CompletionHandler<NullObject> completionHandler = null);

        /// <summary>
        /// <para>
        /// Sends message to the user.</para>
        /// </summary>
        /// <param name="toUserID">Sender userID.</param>
        /// <param name="type">Message type. See a MessageType for values and additional information.</param>
        /// <param name="identifier">Message identifier for client side.</param>
        /// <param name="data">Message data.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>Resulting a date time of delivery message. In this case will return the actual date time.</returns>
        SendMessageResult SendMessage(long toUserID, MessageType type, short identifier, Unknown data, CompletionHandler<SendMessageResult> completionHandler = null);

        /// <summary>
        /// <para>
        /// Sends notification to the user.</para>
        /// </summary>
        /// <param name="toUserID">Sender userID.</param>
        /// <param name="identifier">Message identifier for client side.</param>
        /// <param name="payload">Message data.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns></returns>
        SendNotificationResult SendNotification(long toUserID, short identifier, SendNotificationState pushNotificationState, Unknown payload, CompletionHandler<SendNotificationResult> completionHandler = null);

        /// <summary>
        /// <para>Adds specified user's to changes panel.</para>
        /// </summary>
        /// <param name="userIDs">User's IDs.</param>
        /// <param name="completionHandler">Callback object.</param>
        void SetListeners(Collection<long> userIDs, CompletionHandler<NullObject> completionHandler = null);

        /// <summary>
        /// <para>Adds all user's to changes panel.</para>
        /// </summary>
        /// <param name="completionHandler">Callback object.</param>
        void SetListenersToFriends(CompletionHandler<NullObject> completionHandler = null);

        /// <summary>
        /// <para>Set notification token for target user.</para>
        /// </summary>
        /// <param name="guestID">User identifier.</param>
        /// <param name="platform">Device pripcipal.</param>
        /// <param name="token">Notification token.</param>
        /// <param name="completionHandler">Callback object.</param>
        void SetNotificationToken(long guestID, PlatformType platform, string token, CompletionHandler<NullObject> completionHandler = null);
    }
}
