/*
 * Tracks one friend invitation at a time between this game and the social plugin, turning the
 * plugin's status flags into game events. Invites received from others enter through
 * InviteEventConsumer, and invites sent by this user enter through InviteFriend. Both paths move
 * plugin callbacks onto the main thread, where ResolveState maps the flags to a
 * FriendInviteMessageType. The receiving and sending paths each filter that type through their own
 * set before ExecuteStateShow dispatches an event on the event router, and a finished state resets
 * the invitation. The shared inviteToken is what CancelFriendInvite cancels and what
 * ResetInvitation clears.
 */
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller;
using Assets.Scripts.Pool.Events.Friends;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Multiplayer.Friends;
using Drarorel.Multiplayer.Plugins.Social.Commands;
using Drarorel.Runtime;
using Drarorel.Utilities;
using Drarorel.Multiplayer.Plugins.Social;
using Drarorel.Plugins;
using Assets.DrarorelPlugins;
using UnityEngine;


namespace Assets.Scripts.Pool.Service.DrarorelPlatform
{
    public class FriendInviteService : IFriendInviteService
    {
        /// <summary>
        /// Token of the invitation currently tracked, whether received through InviteEventConsumer
        /// or created by InviteFriend; a later invite in either direction overwrites it.
        /// </summary>
        private string inviteToken;
        /// <summary>
        /// Message types shown for updates on an invite this user sent; Sending, Rejected,
        /// InviteWaitForReconfirmation and AlreadyInvited appear only in this set.
        /// </summary>
        private HashSet<FriendInviteMessageType> inviteSenderMessageTypes;
        /// <summary>
        /// Message types shown for updates on an invite this user received; Invited,
        /// InvitePosponedReconfirmation and InviteCanceledByInvitee appear only in this set.
        /// </summary>
        private HashSet<FriendInviteMessageType> inviteeMessageTypes;
        /// <summary>
        /// Terminal types after which ExecuteStateShow calls ResetInvitation, clearing the token
        /// and the plugin's invitation state.
        /// </summary>
        private HashSet<FriendInviteMessageType> finishedMessageTypes;
        private bool inviteExecutionAllowed;
        public FriendInviteService()
        {
            inviteSenderMessageTypes = new HashSet<FriendInviteMessageType>();
            inviteSenderMessageTypes.Add(FriendInviteMessageType.StartMatch);
            inviteSenderMessageTypes.Add(FriendInviteMessageType.Rejected);
            inviteSenderMessageTypes.Add(FriendInviteMessageType.Sending);
            inviteSenderMessageTypes.Add(FriendInviteMessageType.InviteCanceledBySender);
            inviteSenderMessageTypes.Add(FriendInviteMessageType.InviteWaitForReconfirmation);
            inviteSenderMessageTypes.Add(FriendInviteMessageType.AlreadyInvited);
            inviteSenderMessageTypes.Add(FriendInviteMessageType.Error);

            inviteeMessageTypes = new HashSet<FriendInviteMessageType>();
            inviteeMessageTypes.Add(FriendInviteMessageType.Invited);
            inviteeMessageTypes.Add(FriendInviteMessageType.InvitePosponedReconfirmation);
            inviteeMessageTypes.Add(FriendInviteMessageType.StartMatch);
            inviteeMessageTypes.Add(FriendInviteMessageType.InviteCanceledBySender);
            inviteeMessageTypes.Add(FriendInviteMessageType.InviteCanceledByInvitee);
            inviteeMessageTypes.Add(FriendInviteMessageType.Error);


            finishedMessageTypes = new HashSet<FriendInviteMessageType>();
            finishedMessageTypes.Add(FriendInviteMessageType.StartMatch);
            finishedMessageTypes.Add(FriendInviteMessageType.InviteCanceledBySender);
            finishedMessageTypes.Add(FriendInviteMessageType.InviteCanceledByInvitee);
            finishedMessageTypes.Add(FriendInviteMessageType.Rejected);
            finishedMessageTypes.Add(FriendInviteMessageType.Error);



        }



        /// <summary>
        /// Called by SDK when invitation event is caughth
        /// </summary>

        public void InviteEventConsumer(PlatformFriendInviteArgs args)
        {
            (Drarorel.ApplicationManager.Get<Drarorel.ApplicationFramework>() as ApplicationMain).Dispatcher.MainThreadEnqueue(() => InviteEventConsumerInternal(args));
        }

        /// <summary>
        /// Runs on the main thread, queued there by InviteEventConsumer.
        /// </summary>
        private void InviteEventConsumerInternal(PlatformFriendInviteArgs args)
        {
            Debug.Log("<color=yellow>INITIAL INVITE EVENT</color>" + args.CurrentStatus);

            // Later status changes of this invitation are queued onto the main thread and take the
            // invitee path through ProccesInvitationUpdate and ExecuteState.
            args.InitializeHandler(delegate (PlatformFriendInviteArgs updatedArgs)
            {
                (Drarorel.ApplicationManager.Get<Drarorel.ApplicationFramework>() as ApplicationMain).Dispatcher.MainThreadEnqueue(() => ProccesInvitationUpdate(updatedArgs));
                return;
            });
            inviteToken = args.InvitationToken;
            // An initial status that already carries AmountConfirmed is not shown here; only an
            // update arriving through the handler above will show it.
            if (!FlagUtil.Contains(args.CurrentStatus, PlatformFriendInviteArgs.InviteStatus.AmountConfirmed))
            {
                ProccesInvitationUpdate(args);
            }
        }

        /// <summary>
        /// Picks the event by state: Rejected and InviteCanceledBySender become a cancel event,
        /// Invited a new-invite event, InvitePosponedReconfirmation a postponed event, and every
        /// other state a generic status-changed event; each carries the raw args wrapped in
        /// FriendServiceArguments.
        /// </summary>
        private void ExecuteStateShow(FriendInviteMessageType state, PlatformFriendInviteArgs args)
        {
            Debug.Log("<color=yellow>ExecuteStateShow</color>" + state);


            switch (state)
            {
                case FriendInviteMessageType.Rejected:
                case FriendInviteMessageType.InviteCanceledBySender:
                    Pool.Controller.EventRouter.DispatchEvent(new InviteCanceledServerEvent(state, new FriendServiceArguments(args)));
                    break;
                case FriendInviteMessageType.Invited:
                    Pool.Controller.EventRouter.DispatchEvent(new NewInviteServerEvent(state, new FriendServiceArguments(args)));
                    break;
                case FriendInviteMessageType.InvitePosponedReconfirmation:
                    Pool.Controller.EventRouter.DispatchEvent(new PostponedInviteCtrlEvent(state, new FriendServiceArguments(args)));
                    break;
                default:
                    Pool.Controller.EventRouter.DispatchEvent(new InviteStatusChangedServerEvent(state, new FriendServiceArguments(args)));
                    break;

            }
            // The event is dispatched before the reset, so a terminal state such as StartMatch or
            // Error is still reported before ResetInvitation clears the token.
            if (finishedMessageTypes.Contains(state))
            {
                ResetInvitation();
            }
        }
        /// <summary>
        /// Invitee path: states outside inviteeMessageTypes, including None, are dropped without
        /// dispatching anything.
        /// </summary>
        private void ExecuteState(ref PlatformFriendInviteArgs args)
        {
            Debug.Log("<color=yellow>UPDATE INVITE EVENT</color> " + args.CurrentStatus);

            FriendInviteMessageType state = ResolveState(ref args);

            if (inviteeMessageTypes.Contains(state))
            {
                ExecuteStateShow(state, args);

            }


        }

        /// <summary>
        /// Checks flags in a fixed priority where the first match wins: Error, then Timeout (mapped
        /// to None), CanceledBySender, Answerless, Accepted, Declined. Where a flag means different
        /// things on each side, comparing OriginUser with the local owner's UserID decides whether
        /// this user sent the invite. Example: Accepted with AmountUnconfirmed gives
        /// InviteWaitForReconfirmation for the sender and InvitePosponedReconfirmation for the
        /// invitee.
        /// </summary>
        private FriendInviteMessageType ResolveState(ref PlatformFriendInviteArgs args)
        {
            if (args == null)
            {
                return FriendInviteMessageType.None;
            }

            if (FlagUtil.Contains(args.CurrentStatus, PlatformFriendInviteArgs.InviteStatus.Error))
            {
                Debug.Log("Invite error: " + args.InviteError);
                return FriendInviteMessageType.Error;
            }
            else if (FlagUtil.Contains(args.CurrentStatus, PlatformFriendInviteArgs.InviteStatus.Timeout))
            {
                return FriendInviteMessageType.None;
            }
            else if (FlagUtil.Contains(args.CurrentStatus, PlatformFriendInviteArgs.InviteStatus.CanceledBySender))
            {
                return FriendInviteMessageType.InviteCanceledBySender;
            }
            else if (FlagUtil.Contains(args.CurrentStatus, PlatformFriendInviteArgs.InviteStatus.Answerless))
            {
                // Answerless from the local user is an invite still being sent; from anyone else
                // it is a new invite to this user.
                if (args.OriginUser == Pool.Model.Owner.UserID)
                {
                    return FriendInviteMessageType.Sending;
                }
                else
                {
                    return FriendInviteMessageType.Invited;
                }
            }
            else if (FlagUtil.Contains(args.CurrentStatus, PlatformFriendInviteArgs.InviteStatus.Accepted))
            {
                // Accepted without either amount flag falls through to the final None, so nothing
                // is shown.
                if (FlagUtil.Contains(args.CurrentStatus, PlatformFriendInviteArgs.InviteStatus.AmountConfirmed))
                {
                    return FriendInviteMessageType.StartMatch;
                }
                else if (FlagUtil.Contains(args.CurrentStatus, PlatformFriendInviteArgs.InviteStatus.AmountUnconfirmed))
                {
                    if (args.OriginUser == Pool.Model.Owner.UserID)
                    {
                        return FriendInviteMessageType.InviteWaitForReconfirmation;
                    }
                    else
                    {
                        return FriendInviteMessageType.InvitePosponedReconfirmation;
                    }
                }
            }
            else if (FlagUtil.Contains(args.CurrentStatus, PlatformFriendInviteArgs.InviteStatus.Declined))
            {
                // A decline seen by the sender is Rejected; seen by the invitee it maps to
                // InviteCanceledByInvitee, which ExecuteStateShow sends as the generic status
                // event.
                if (args.OriginUser == Pool.Model.Owner.UserID)
                {
                    return FriendInviteMessageType.Rejected;
                }
                else
                {
                    return FriendInviteMessageType.InviteCanceledByInvitee;
                }
            }
            return FriendInviteMessageType.None;
        }
        private void ProccesInvitationUpdate(PlatformFriendInviteArgs args)
        {

            ExecuteState(ref args);
        }

        /// <summary>
        /// Sends an invite with the stage ID stored under the key stageID, which
        /// FriendServiceArguments.StageID reads back. Updates for this invite take the sender path
        /// through HandleFriendInviteState on the main thread. Returns the plugin's token, or null
        /// when no social plugin is registered, in which case the stored token is left unchanged.
        /// </summary>
        public string InviteFriend(long userID, short stageID)
        {

            var data = new CustomTable();
            data.Add("stageID", stageID);
            try
            {
                inviteToken = GetPlugin().InviteFriend(
                userID,
                data,
                (PlatformFriendInviteArgs updatedArgs) =>
                {
                    (Drarorel.ApplicationManager.Get<Drarorel.ApplicationFramework>() as ApplicationMain).Dispatcher.MainThreadEnqueue(() => HandleFriendInviteState(updatedArgs));
                    return;
                });
                return inviteToken;
            }
            catch (SocialPluginNotImplemented ex)
            {
                return null;
            }

        }


        /// <summary>
        /// Sender path: the same resolution as ExecuteState but filtered by
        /// inviteSenderMessageTypes, so StartMatch is shown on both sides while Invited is ignored
        /// here.
        /// </summary>
        private void HandleFriendInviteState(PlatformFriendInviteArgs args)
        {
            Debug.Log("<color=yellow>UPDATE INVITE EVENT OWNER</color> " + args.CurrentStatus);

            FriendInviteMessageType state = ResolveState(ref args);

            if (inviteSenderMessageTypes.Contains(state))
            {
                ExecuteStateShow(state, args);

            }
        }

        /// <summary>
        /// With no stored token it only resets and returns false. Otherwise it returns the plugin's
        /// cancel result and clears the token, without calling the plugin's ResetInvitation.
        /// Without a plugin the token is kept and false is returned.
        /// </summary>
        public bool CancelFriendInvite()
        {
            if (inviteToken == null)
            {
                ResetInvitation();
                return false;
            }
            try
            {
                var result = GetPlugin().CancelFriendInvite(inviteToken);
                this.inviteToken = null;
                return result;
            }
            catch (SocialPluginNotImplemented ex)
            {
                return false;
            }
        }

        public void RespondFriendInvite(string invitationToken, InviteResponseCommand.InviteResponseType responseType)
        {
            try
            {
                GetPlugin().RespondFriendInvite(invitationToken, new CustomTable(), responseType);
                // Only a decline resets here; after any other response the token stays until a
                // terminal state arrives through the update handler.
                if (responseType == InviteResponseCommand.InviteResponseType.Decline)
                {
                    ResetInvitation();
                }

            }
            catch (SocialPluginNotImplemented ex)
            {
                return;
            }
        }
        /// <summary>
        /// Looks up the social plugin under the key plugins.social; each method that calls this
        /// catches the SocialPluginNotImplemented thrown when the plugin is missing.
        /// </summary>
        private ISocialPlugin<GameFriend> GetPlugin()
        {
            var plugin = PluginsContainer.GetPlugin<ISocialPlugin<GameFriend>>("plugins.social");
            if (plugin != null)
            {

                return plugin;
            }
            else
            {

                throw new SocialPluginNotImplemented();
            }
        }
        public void ResetInvitation()
        {
            try
            {
                // The token is cleared before the plugin lookup, so it is cleared even when no
                // plugin is registered.
                inviteToken = null;
                GetPlugin().ResetInvitation();
            }
            catch (SocialPluginNotImplemented ex)
            {
                return;
            }

        }
    }

    /// <summary>
    /// Wraps the plugin's invite args for dispatched events; StageID reads and writes the stageID
    /// entry of InvitationData, passing 0 as the default when reading.
    /// </summary>
    public class FriendServiceArguments
    {
        private PlatformFriendInviteArgs args;
        public short StageID
        {
            get
            {
                return args.InvitationData.GetInt16("stageID", 0);
            }
            set
            {
                args.InvitationData["stageID"] = value;
            }

        }

        public PlatformFriendInviteArgs Args
        {
            get
            {
                return args;
            }

            private set
            {
                args = value;
            }
        }

        public FriendServiceArguments(PlatformFriendInviteArgs args)
        {
            this.args = args;

        }
    }
}
