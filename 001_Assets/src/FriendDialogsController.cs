/*
 * Handles incoming friend match invites. ShowFriendDialog resolves the friend and stage, rejects
 * unknown ones at once, stores the invite and opens the dialog. Dialog button events close it and
 * answer the invite as Accepted, Undecided or Rejected through the invite service. If accepting
 * fails for lack of money, a coin package pop-up is offered. A successful purchase then accepts
 * again, while a failed purchase or a refusal re-dispatches the stored invite through the event
 * router. The stage, friend and invite fields are shared by all handlers and keep the last invite
 * shown.
 */
using System.Linq;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.FriendDialogs;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Friends;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Plugins.Social.Commands;
using Drarorel.Multiplayer.Providers.Store;

public class FriendDialogsController
{
    private Stage stage;
    private GameFriend friend;
    /// <summary>
    /// Stays set after the dialog closes; the response handlers read its invitation token.
    /// </summary>
    private FriendInviteServerEvent inviteEvent;
    private DialogFriendMessagesPopUpMediator friendDialog;

    /// <summary>
    /// False until the delayed action in the constructor has run.
    /// </summary>
    private bool canReceiveInvites;

    public FriendDialogsController()
    {
        Pool.Observer.AddListener<FailedToAcceptInviteEvent>(OnFailedToAcceptFriendRequestEvent);
        Pool.Observer.AddListener<AcceptedInviteButtonPressedEvent>(OnAcceptedFriendRequestEvent);
        Pool.Observer.AddListener<WaitForMeInviteButtonPressedEvent>(OnWaitForMeButtonPressed);
        Pool.Observer.AddListener<RejectInviteButtonPressed>(OnRejectedButtonPressed);
        Pool.Observer.AddListener<OkInviteButtonPressedEvent>(OnOkButtonPressed);

        // Invites are refused by callers through CanReceiveInvites until this delayed action has
        // run; the club then processes the invites it held back.
        DelayedActions.WaitFor(1, () =>
        {
            canReceiveInvites = true;
            Pool.Observer.FireEvent(new CanReceiveInvitesEvent());
        });
    }

    public bool CanReceiveInvites
    {
        get { return canReceiveInvites; }
    }

    private void OnAcceptedFriendRequestEvent(AcceptedInviteButtonPressedEvent e)
    {
        // Also called with a null event after a successful purchase, so the argument is never
        // read.
        DestroyInviteDialog();
        Pool.Service.Platform.FriendInviteService.RespondFriendInvite(inviteEvent.Args.Args.InvitationToken, InviteResponseCommand.InviteResponseType.Accepted);
    }

    private void OnRevertInviteDialogEvent(RefuseQuickPackageButtonPressedEvent e)
    {
        // Re-dispatches the stored invite, then removes both listeners added during the money
        // check; also called with null.
        Pool.Controller.EventRouter.DispatchEvent(inviteEvent);
        Pool.Observer.RemoveListener<TransactionStateChangeEvent>(OnTransactionFinished);
        Pool.Observer.RemoveListener<RefuseQuickPackageButtonPressedEvent>(OnRevertInviteDialogEvent);
    }

    private void OnFailedToAcceptFriendRequestEvent(FailedToAcceptInviteEvent e)
    {
        DestroyInviteDialog();

        // Compares the player's money with the stored stage's entry fee; if nothing is missing,
        // the handler only closes the dialog.
        var missingMoney = Pool.Model.Owner.CalculateMissingMoney(stage.EntryFee);
        if (missingMoney.Amount > 0)
        {
            // With no coin packages defined, the invite is re-dispatched right away instead of
            // showing the purchase pop-up.
            if (!Pool.Defs.CoinsPackages.IsEmpty())
            {
                var dialogueMediator = Pool.UI.CreatePopUp<NotEnougthMoneyComplexPopUpMediator>();
                dialogueMediator.Init(missingMoney);

                // These listeners stay until a transaction reaches a final state or the player
                // refuses the package.
                Pool.Observer.AddListener<TransactionStateChangeEvent>(OnTransactionFinished);
                Pool.Observer.AddListener<RefuseQuickPackageButtonPressedEvent>(OnRevertInviteDialogEvent);
                return;
            }

            OnRevertInviteDialogEvent(null);
        }
    }

    private void OnTransactionFinished(TransactionStateChangeEvent e)
    {
        // Started is ignored; the listeners stay in place until another state arrives.
        if (e.state == TransactionStateChangeEvent.State.Started)
            return;

        Pool.Observer.RemoveListener<TransactionStateChangeEvent>(OnTransactionFinished);
        Pool.Observer.RemoveListener<RefuseQuickPackageButtonPressedEvent>(OnRevertInviteDialogEvent);

        // Successful accepts the invite and Failed re-dispatches it; any other final state only
        // removes the listeners.
        if (e.state == TransactionStateChangeEvent.State.Successful)
        {
            OnAcceptedFriendRequestEvent(null);
        }
        if (e.state == TransactionStateChangeEvent.State.Failed)
        {
            OnRevertInviteDialogEvent(null);
        }
    }

    private void OnWaitForMeButtonPressed(WaitForMeInviteButtonPressedEvent e)
    {
        DestroyInviteDialog();
        if (inviteEvent == null) return;
        Pool.Service.Platform.FriendInviteService.RespondFriendInvite(inviteEvent.Args.Args.InvitationToken, InviteResponseCommand.InviteResponseType.Undecided);
    }

    private void OnRejectedButtonPressed(RejectInviteButtonPressed e)
    {
        DestroyInviteDialog();
        if (inviteEvent == null) return;
        Pool.Service.Platform.FriendInviteService.RespondFriendInvite(inviteEvent.Args.Args.InvitationToken, InviteResponseCommand.InviteResponseType.Rejected);
    }

    private void OnOkButtonPressed(OkInviteButtonPressedEvent e)
    {
        DestroyInviteDialog();
    }

    public void ShowFriendDialog(FriendInviteServerEvent e, DialogFriendMessagesPopUpMediator.FriendDialogsBehaviour dialogBehaviour)
    {
        // For cancel or reject messages the other party is the invited user; for every other type
        // it is the origin user.
        long searchedUser = (e.Type == FriendInviteMessageType.InviteCanceledByInvitee || e.Type == FriendInviteMessageType.Rejected) ? e.Args.Args.InvitedUser : e.Args.Args.OriginUser;

        GameFriend inviteFriend = null;

        if (Pool.Model.Owner.Friends != null)
            inviteFriend = Pool.Model.Owner.Friends.FirstOrDefault(x => x.UserID == searchedUser);
        Stage inviteStage = Pool.Defs.Stages.GetItemById(e.Args.StageID);

        // An unknown stage or a sender not in the friends list is rejected at once, and the stored
        // invite, friend and stage stay unchanged.
        if (inviteStage == null || inviteFriend == null)
        {
            Pool.Service.Platform.FriendInviteService.RespondFriendInvite(e.Args.Args.InvitationToken, InviteResponseCommand.InviteResponseType.Rejected);
            return;
        }

        inviteEvent = e;
        friend = inviteFriend;
        stage = inviteStage;

        // Closes any open dialog first, so only one invite dialog exists at a time.
        DestroyInviteDialog();
        friendDialog = Pool.UI.CreatePopUp<DialogFriendMessagesPopUpMediator>();
        friendDialog.Init(e.Type, stage.EntryFee, friend, dialogBehaviour);
    }

    private void DestroyInviteDialog()
    {
        // Safe to call repeatedly; the field is cleared after destruction.
        if (friendDialog == null) return;
        friendDialog.Destroy();
        friendDialog = null;
    }
}
