/*
 * Runs a one-at-a-time friend invitation on both the sending and the receiving side, held in the
 * static field currentInvite. As sender, Perform creates the invite and queues SendInvite, Cancel
 * queues CancelInvite, and HandleInviteResponseCommand applies the reply. As receiver,
 * HandleInviteCommand records an incoming invite or answers Busy, Respond queues RespondToInvite,
 * and HandleInviteCancelCommand drops the invite. Network sends run through WorkerFactory.Enqueue
 * on an IChannelService, and each reports its outcome by setting status or error flags on the
 * shared PlatformFriendInviteArgs. Entry points match by invitation token, and a cancel or Clear
 * empties the slot so a new invite can begin.
 */
namespace Drarorel.Multiplayer.Plugins.Social
{
    using System;
    using Drarorel.Collections;
    using Drarorel.Context;
    using Drarorel.Context.Game;
    using Drarorel.Diagnostics;
    using Drarorel.Multiplayer;
    using Drarorel.Multiplayer.Channels;
    using Drarorel.Multiplayer.Channels.Results;
    using Drarorel.Multiplayer.Plugins.Social.Commands;
    using Drarorel.Multiplayer.Users;
    using Drarorel.Multiplayer.Users.Events;
    using Drarorel.Runtime.Services;
    using Drarorel.Threading;
    using Drarorel.Utilities;
    using Drarorel.Runtime;
    using Drarorel.Multiplayer.Channels.Services;

    /// <summary>
    /// The Inviter static class.
    /// </summary>
    internal static class Inviter
    {
        /// <summary>
        /// The current invite which will be cancellable.
        /// </summary>
        private static PlatformFriendInviteArgs currentInvite;

        /// <summary>
        /// Cancels the specified invitation token.
        /// </summary>
        /// <param name="invitationToken">The invite token.</param>
        /// <returns>Returns true when cancellation was accepted.</returns>
        public static bool Cancel(string invitationToken)
        {
            // The null check is made outside the lock, which is taken only after the token
            // matches.
            if (currentInvite == null)
            {
                Logger.WriteWarning("SocialPlugin.Inviter.Cancel", "Cannot cancel - currentInvite is null!");
                return false;
            }

            // A stale token from an earlier invite fails here and returns false without touching
            // the current one.
            if (StringUtil.IsEquals(currentInvite.InvitationToken, invitationToken))
            {
                lock (typeof(Inviter))
                {
                    // The cancel notification is sent later on a worker with the args captured
                    // here. The slot is cleared at once, so Perform can start a new invite before
                    // that send finishes.
                    WorkerFactory.Enqueue(new Action<PlatformFriendInviteArgs>(CancelInvite), currentInvite);
                    currentInvite = null;
                }

                return true;
            }
            else
            {
                Logger.WriteWarning("SocialPlugin.Inviter.Cancel", "Cannot cancel - invitationToken does not match currentInvite token!");
                return false;
            }
        }

        /// <summary>
        /// Performs the invitation
        /// </summary>
        /// <param name="originUser">The origin user.</param>
        /// <param name="invitedUser">The invited user.</param>
        /// <param name="invitationData">The invitation data.</param>
        /// <param name="handler">The invite handler.</param>
        /// <returns>The invite args.</returns>
        public static PlatformFriendInviteArgs Perform(long originUser, long invitedUser, CustomTable invitationData, InvitationStatusUpdateDlg handler)
        {
            // Check and assignment happen under one lock, so two concurrent Perform calls cannot
            // both start an invite.
            lock (typeof(Inviter))
            {
                if (currentInvite != null)
                {
                    Logger.WriteWarning("SocialPlugin.Inviter.Perform", "Invite is in progress! Cannot perform!");

                    PlatformFriendInviteArgs sfia = new PlatformFriendInviteArgs(
                        PlatformFriendInviteArgs.InviteStatus.Failed | PlatformFriendInviteArgs.InviteStatus.Finished,
                        PlatformFriendInviteArgs.InviteErrorType.OtherInviteInProgress);

                    // The handler gets a separate Failed|Finished args with OtherInviteInProgress.
                    // The method, however, returns the invite already in progress, not that
                    // failure object.
                    handler(sfia);
                    return currentInvite;
                }

                // The sender's nick goes into the push notification text; without a user model the
                // word "Friend" is used.
                UserModel userModel = Drarorel.Context.ContextContainer.GetGameContext<IGameContextMultiplayer>().GetUser<UserModel>();
                Collection<string> pushString = new Collection<string>();
                pushString.Add(userModel != null ? userModel.Nick : "Friend");

                currentInvite = new PlatformFriendInviteArgs(
                originUser,
                invitedUser,
                invitationData,
                    new SendNotificationState((short)MessageId.InviteToken, pushString),
                handler);

                Logger.WriteTrace("SocialPlugin.Inviter.Perform", "Sending invite to user " + invitedUser + " with token: " + currentInvite.InvitationToken);

                // The send runs on a worker, so the returned args may not yet carry Sent or an
                // error when the caller receives them.
                WorkerFactory.Enqueue(new Action<PlatformFriendInviteArgs>(SendInvite), currentInvite);
            }

            return currentInvite;
        }

        /// <summary>
        /// Responds to the current invite.
        /// </summary>
        /// <param name="invitationToken">The invitation token.</param>
        /// <param name="invitationResponseData">The invitation response data.</param>
        /// <param name="responseType">Type of the response.</param>
        public static void Respond(string invitationToken, CustomTable invitationResponseData, InviteResponseCommand.InviteResponseType responseType)
        {
            // Respond does not clear currentInvite; the slot stays occupied until a cancel or
            // Clear.
            if (currentInvite == null)
            {
                Logger.WriteWarning("SocialPlugin.Inviter.Respond", "Cannot respond - currentInvite is null!");
                return;
            }
            if (StringUtil.IsEquals(currentInvite.InvitationToken, invitationToken) == false)
            {
                Logger.WriteWarning("SocialPlugin.Inviter.Respond", "Cannot respond - invitationToken does not match currentInvite token!");
                return;
            }

            InviteResponseCommand ireq = new InviteResponseCommand(invitationToken, responseType, invitationResponseData);
            
            // The reply goes to the inviter recorded on the current invite, not to a user chosen
            // by the caller.
            WorkerFactory.Enqueue(
                new Action<long, InviteResponseCommand, PlatformFriendInviteArgs>(RespondToInvite),
                currentInvite.OriginUser,
                ireq,
                currentInvite);
        }

        /// <summary>
        /// Handles the invite command.
        /// </summary>
        /// <param name="dt">The Datetime the message was received.</param>
        /// <param name="eventData">The event data.</param>
        /// <param name="cmd">The command.</param>
        /// <returns>Return null if event is unhandled.</returns>
        public static PlatformFriendInviteArgs HandleInviteCommand(DateTime dt, MessageEventData eventData, InviteCommand cmd)
        {
            // While an invite is held, no incoming invite is taken. One with the same token counts
            // as a repeat and is ignored without a reply.
            if (currentInvite != null)
            {
                Logger.WriteWarning("SocialPlugin.Inviter.HandleInviteCommand", "Invite is in progress! Cannot handle received invite due to token mismatch!");

                if (StringUtil.IsEquals(currentInvite.InvitationToken, cmd.InvitationToken))
                {
                    return null;
                }

                Logger.WriteWarning("SocialPlugin.Inviter.HandleInviteCommand", "Invite is in progress! Cannot handle received invite!");

                // A different invite gets a Busy reply with no data. Passing null as current args
                // means RespondToInvite updates no local status for it.
                InviteResponseCommand ireq = new InviteResponseCommand(cmd.InvitationToken, InviteResponseCommand.InviteResponseType.Busy, null);

                WorkerFactory.Enqueue(
                    new Action<long, InviteResponseCommand, PlatformFriendInviteArgs>(RespondToInvite),
                    cmd.OriginUser,
                    ireq,
                    /* currentArgs */null);
                return null;
            }

            Logger.WriteDebug("SocialPlugin.Inviter.HandleInviteCommand", "Invitation received from user " + cmd.OriginUser);

            // The receiving side records itself, through UserIndex, as the invited user, taking
            // the token and data from the command.
            currentInvite = new PlatformFriendInviteArgs(cmd.OriginUser, ContextContainer.GameContext.UserIndex, cmd.InvitationToken, cmd.InvitationData);
            return currentInvite;
        }

        /// <summary>
        /// Same handling as the MessageEventData overload, for invites that arrive as
        /// notifications.
        /// </summary>
        public static PlatformFriendInviteArgs HandleInviteCommand(DateTime dt, NotificationEventData eventData, InviteCommand cmd)
        {
            if (currentInvite != null)
            {
                Logger.WriteWarning("SocialPlugin.Inviter.HandleInviteCommand", "Invite is in progress! Cannot handle received invite due to token mismatch!");

                if (StringUtil.IsEquals(currentInvite.InvitationToken, cmd.InvitationToken))
                {
                    return null;
                }

                Logger.WriteWarning("SocialPlugin.Inviter.HandleInviteCommand", "Invite is in progress! Cannot handle received invite!");

                InviteResponseCommand ireq = new InviteResponseCommand(cmd.InvitationToken, InviteResponseCommand.InviteResponseType.Busy, null);

                WorkerFactory.Enqueue(
                    new Action<long, InviteResponseCommand, PlatformFriendInviteArgs>(RespondToInvite),
                    cmd.OriginUser,
                    ireq,
                    /* currentArgs */null);
                return null;
            }

            Logger.WriteDebug("SocialPlugin.Inviter.HandleInviteCommand", "Invitation received from user " + cmd.OriginUser);

            currentInvite = new PlatformFriendInviteArgs(cmd.OriginUser, ContextContainer.GameContext.UserIndex, cmd.InvitationToken, cmd.InvitationData);
            return currentInvite;
        }

        /// <summary>
        /// Handles the invite cancel command.
        /// </summary>
        /// <param name="dt">The datetime message was received.</param>
        /// <param name="eventData">The event data.</param>
        /// <param name="cmd">The command.</param>
        /// <returns>Return null if event is unhandled.</returns>
        public static PlatformFriendInviteArgs HandleInviteCancelCommand(DateTime dt, NotificationEventData eventData, InviteCancelCommand cmd)
        {
            // Quick exit without the lock; the token is then compared inside it, so the check and
            // the clear happen together.
            if (currentInvite == null)
            {
                return null;
            }

            lock (typeof(Inviter))
            {
                if (StringUtil.IsEquals(currentInvite.InvitationToken, cmd.InvitationToken) == false)
                {
                    return null;
                }

                PlatformFriendInviteArgs argsToReturn = currentInvite;
                // CancelReceived is flagged on the args handed back, so the caller still has the
                // cancelled invite after the slot is emptied.
                argsToReturn.SetStatus(PlatformFriendInviteArgs.InviteStatus.CancelReceived, false);
                currentInvite = null;

                return argsToReturn;
            }
        }

        /// <summary>
        /// Applies a reply to the invite this side sent. It always returns null, so callers see the
        /// change only through the flags on currentInvite, and the slot stays occupied even after a
        /// final response.
        /// </summary>
        public static PlatformFriendInviteArgs HandleInviteResponseCommand(DateTime dt, MessageEventData eventData, InviteResponseCommand cmd)
        {
            if (currentInvite == null)
            {
                return null;
            }

            if (StringUtil.IsEquals(currentInvite.InvitationToken, cmd.InvitationToken) == false)
            {
                return null;
            }

            SetStatusFromResponse(currentInvite, cmd.ResponseType);

            return null;
        }

        /// <summary>
        /// Maps a response type to invite status. Accept (the game's Accepted) gives Accepted|Finished, the match can start;
        /// Accept_Wait (the game's Undecided, "wait for me") gives Accepted|MatchPending, the match waits for a reconfirmation.
        /// Reject (the game's Rejected) and Canceled give Declined|Finished, and
        /// DeclinedInProgress gives Declined without Finished. Response and Busy both give
        /// Finished|ResponseReceived, and other values change nothing.
        /// </summary>
        private static void SetStatusFromResponse(PlatformFriendInviteArgs ci, InviteResponseCommand.InviteResponseType responseType)
        {
            // Response and Busy share one outcome, so the sender sees a Busy reply as a finished,
            // received response.
            switch (responseType)
            {
                case InviteResponseCommand.InviteResponseType.Accept:
                    ci.SetStatus(PlatformFriendInviteArgs.InviteStatus.AcceptedNow, true);
                    break;
                case InviteResponseCommand.InviteResponseType.Accept_Wait:
                    ci.SetStatus(PlatformFriendInviteArgs.InviteStatus.AcceptedPending, true);
                    break;
                case InviteResponseCommand.InviteResponseType.Reject:
                case InviteResponseCommand.InviteResponseType.Canceled:
                    ci.SetStatus(PlatformFriendInviteArgs.InviteStatus.Declined | PlatformFriendInviteArgs.InviteStatus.Finished, true);
                    break;
                case InviteResponseCommand.InviteResponseType.DeclinedInProgress:
                    ci.SetStatus(PlatformFriendInviteArgs.InviteStatus.Declined | PlatformFriendInviteArgs.InviteStatus.DeclinedInProgress, true);
                    break;
                case InviteResponseCommand.InviteResponseType.Response:
                    ci.SetStatus(PlatformFriendInviteArgs.InviteStatus.Finished | PlatformFriendInviteArgs.InviteStatus.ResponseReceived, true);
                    break;
                case InviteResponseCommand.InviteResponseType.Busy:
                    ci.SetStatus(PlatformFriendInviteArgs.InviteStatus.Finished | PlatformFriendInviteArgs.InviteStatus.ResponseReceived, true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public static void Clear()
        {
            // Nothing happens when no invite is held; otherwise the invite is finished with
            // ExternalCompleting before the slot is emptied.
            if (currentInvite == null)
            {
                return;
            }

            lock (typeof(Inviter))
            {
                currentInvite.Finish(PlatformFriendInviteArgs.InviteStatus.ExternalCompleting);
                currentInvite = null;
            }
        }

        /// <summary>
        /// Sends the invite.
        /// </summary>
        /// <param name="args">The args.</param>
        private static void SendInvite(PlatformFriendInviteArgs args)
        {
            // Filled by the completion callback and read right after SendNotification, so a
            // callback that has not run by then leaves it null, and that counts as a failure.
            CompletionArgs<SendNotificationResult> senr = null;

            using (IChannelService channelService = ServiceProvider.Get<IChannelService>())
            {
                // The command carries the origin user, token and data; its string form becomes the
                // notification payload.
                InviteCommand dic = new InviteCommand(args.OriginUser, args.InvitationToken, args.InvitationData);

                channelService.SetExecutionMode(true);

                SendNotificationResult sendNotificationResult = channelService.SendNotification(
                    args.InvitedUser,
                    (short)MessageId.InviteToken,
                    args.NotificationState,
                    new Unknown(dic.ToString()),
                    completionArgs => senr = completionArgs);

                if (senr == null || senr.HasError)
                {
                    args.SetError(PlatformFriendInviteArgs.InviteErrorType.SendingFailed);
                }
                else
                {
                    // The send result is stored only on success.
                    args.SetStatus(PlatformFriendInviteArgs.InviteStatus.Sent, true);
                    args.SendNotificationResult = sendNotificationResult;
                }

                // Logs the status flags when Failed is absent, and the error type otherwise.
                Logger.WriteDebug(
                    "SocialPlugin.Inviter.SendInvite",
                    "Invite to user " + args.InvitedUser +
                    " sent. result: " + (!args.CurrentStatus.Contains(PlatformFriendInviteArgs.InviteStatus.Failed) ? args.CurrentStatus.ToString() : "ERROR: " + args.InviteError.ToString()));
            }
        }

        /// <summary>
        /// Cancels the invite.
        /// </summary>
        /// <param name="args">The args.</param>
        private static void CancelInvite(PlatformFriendInviteArgs args)
        {
            Logger.WriteDebug(
                "SocialPlugin.Inviter.CancelInvite",
                "Cancelling invite from user " + args.OriginUser + " to user " + args.InvitedUser);

            CompletionArgs<SendNotificationResult> senr = null;

            using (IChannelService channelService = ServiceProvider.Get<IChannelService>())
            {
                // Only the token travels, so the receiver matches the cancel against the invite it
                // holds.
                InviteCancelCommand ic = new InviteCancelCommand(args.InvitationToken);

                channelService.SetExecutionMode(true);

                // Passes a null notification state, whereas SendInvite passes the state that
                // carries the nick.
                channelService.SendNotification(
                    args.InvitedUser,
                    (short)MessageId.InviteCancelToken,
                    /* notificationState */ null,
                    new Unknown(ic.ToString()),
                    completionArgs => senr = completionArgs);

                // Same rule as SendInvite: a result not yet filled by the callback is treated as a
                // failed send.
                if (senr == null || senr.HasError)
                {
                    args.SetError(PlatformFriendInviteArgs.InviteErrorType.SendingFailed);
                }
                else
                {
                    args.SetStatus(PlatformFriendInviteArgs.InviteStatus.CancelSent, true);
                }

                Logger.WriteDebug(
                    "SocialPlugin.Inviter.SendInvite",
                    "Invite cancellation to user from user " + args.OriginUser + " to user " + args.InvitedUser +
                    " sent. result: " + (!args.CurrentStatus.Contains(PlatformFriendInviteArgs.InviteStatus.Failed) ? args.CurrentStatus.ToString() : "ERROR: " + args.InviteError.ToString()));
            }
        }

        /// <summary>
        /// Responds to the invite.
        /// </summary>
        /// <param name="toUser">To user.</param>
        /// <param name="cmd">The command.</param>
        /// <param name="currentArgs">The current args.</param>
        private static void RespondToInvite(long toUser, InviteResponseCommand cmd, PlatformFriendInviteArgs currentArgs)
        {
            Logger.WriteDebug("SocialPlugin.Inviter.RespondToInvite", "Responding invite to user " + toUser + ".");

            CompletionArgs<SendMessageResult> senr = null;

            using (IChannelService channelService = ServiceProvider.Get<IChannelService>())
            {
                channelService.SetExecutionMode(true);

                // Replies go as a direct Command message, not as a notification.
                channelService.SendMessage(
                    toUser,
                    MessageType.Command,
                    (short)MessageId.InviteResponseToken,
                    new Unknown(cmd.ToString()),
                    completionArgs => senr = completionArgs);

                // Busy replies pass null here, so only replies tied to a held invite update local
                // status. On success, the same mapping the inviter uses on receipt is applied
                // locally.
                if (currentArgs != null)
                {
                    if (senr == null || senr.HasError)
                    {
                        currentArgs.SetError(PlatformFriendInviteArgs.InviteErrorType.SendingFailed);
                    }
                    else
                    {
                        SetStatusFromResponse(currentArgs, cmd.ResponseType);
                    }
                }
            }
        }
    }
}
