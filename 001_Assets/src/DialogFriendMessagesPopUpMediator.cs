/*
 * Shows a modal pop-up for a friend match invitation message. Init stores the message type, entry
 * fee, friend and behaviour. SetupUI then decides, from the type and behaviour, which buttons, fee
 * group, header and note appear. Each button only fires an observer event. Accepting first
 * compares the owner's coins with the fee and fires a failure event when they are short.
 * CloseWithDefaultAction turns a dismiss into either a confirm or a reject.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Events.FriendDialogs;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using UnityEngine;

public class DialogFriendMessagesPopUpMediator : BaseMediator, IModalPopUp
{
    /// <summary>
    /// Match shows the wait-for-me button. PreMatch changes the note for the Invited type.
    /// </summary>
    public enum FriendDialogsBehaviour
    {
        Club,
        Match,
        PreMatch
    }

    private DialogFriendMessagesPopUpView view;
    private Drarorel.Multiplayer.Money money;
    private Drarorel.Multiplayer.Friends.GameFriend friend;
    private FriendDialogsBehaviour behaviour;
    /// <summary>
    /// Set in SetupUI and read by CloseWithDefaultAction, so it stays false until SetupUI has run.
    /// </summary>
    private bool hasOnlyConfirm;

    private FriendInviteMessageType type = FriendInviteMessageType.Invited;

    public ModalPopUpSeverity Severity { get { return ModalPopUpSeverity.Low; } }

    public FriendInviteMessageType Type { get { return type; } private set { type = value; } }

    protected override void PreInit()
    {
        base.PreInit();
        UIParent = Assets.Scripts.Pool.Pool.UI.SpecialPopUpParent.transform;
    }

    public void Init(FriendInviteMessageType type, Drarorel.Multiplayer.Money money, Drarorel.Multiplayer.Friends.GameFriend friend, FriendDialogsBehaviour behaviour)
    {
        Type = type;
        this.money = money;
        this.friend = friend;
        this.behaviour = behaviour;
        // Fields are stored first because SetupUI reads them. If the mediator is not inited yet,
        // SetupUI is not called here.
        if (inited)
            SetupUI();
    }

    private void SetupUI()
    {
        view = UI.GetComponent<DialogFriendMessagesPopUpView>();
        // Only a fresh invite or a reconfirmation can be accepted.
        bool hasAcceptButton = Type == FriendInviteMessageType.Invited || Type == FriendInviteMessageType.InvitePosponedReconfirmation;
        // These types show only the OK button: no reject, no wait-for-me and no fee group.
        hasOnlyConfirm = Type == FriendInviteMessageType.InviteCanceledByInvitee || Type == FriendInviteMessageType.AlreadyInvited || Type == FriendInviteMessageType.Rejected || Type == FriendInviteMessageType.InviteCanceledBySender;

        view.AcceptButton.gameObject.SetActive(hasAcceptButton);
        view.RejectButton.gameObject.SetActive(!hasOnlyConfirm);
        view.WaitForMeButton.gameObject.SetActive(behaviour == FriendDialogsBehaviour.Match && !hasOnlyConfirm);
        view.OkButton.gameObject.SetActive(hasOnlyConfirm);
        view.FeeGroup.SetActive(!hasOnlyConfirm);
        // money is dereferenced unconditionally, so Init must receive a non-null value.
        view.FeeAmountText.text = money.Amount.ToString();
        // A null friend shows "Unknown" and also skips the avatar load below.
        view.FriendNameText.text = friend == null ? "Unknown" : friend.Name;

        AttachButtonListener(view.AcceptButton.gameObject, HandleAccept);
        AttachButtonListener(view.RejectButton.gameObject, HandleReject);
        AttachButtonListener(view.WaitForMeButton.gameObject, HandleWaitForMeButton);
        AttachButtonListener(view.OkButton.gameObject, HandleConfirm);

        // Default note; only an Invited message in PreMatch behaviour replaces it.
        view.NoteText.text = "PopUps/PreMatchPopUp/PreMatchPopUp/CaptionEntryFee";

        // Types not listed here leave the header text unchanged.
        switch (Type)
        {
            case FriendInviteMessageType.Invited:
                view.Header.text = "PopUps/FriendMatches/IWantPlay";
                if (behaviour == FriendDialogsBehaviour.PreMatch)
                {
                    view.NoteText.text = "PopUps/FriendMatches/EntryFeeNote";
                }
                break;
            case FriendInviteMessageType.InviteCanceledBySender:
                view.Header.text = "PopUps/FriendMatches/MessageRejectMatch";
                break;
            case FriendInviteMessageType.Rejected:
                view.Header.text = "PopUps/FriendMatches/MessageRejectMatch";
                break;
            case FriendInviteMessageType.AlreadyInvited:
                    view.Header.text = "PopUps/FriendMatches/AlreadyInvited";
                break;
            case FriendInviteMessageType.InvitePosponedReconfirmation:
                    view.Header.text = "PopUps/FriendMatches/StartMatch";
                break;
        }
        
        if (friend != null)
        {
            Assets.Scripts.Pool.Pool.Assets.GetSpriteFromUrl(friend.Avatar, s =>
            {
                // The sprite arrives in a callback, so the image is checked again before it is
                // assigned.
                if (view.PortraitImage != null)
                    view.PortraitImage.sprite = s;
            });
        }
    }

    private void HandleAccept()
    {
        // If coins cover the fee, the accepted event fires; otherwise FailedToAcceptInviteEvent
        // fires.
        if (HasEnoughMoney())
        {
            HandlePayEntryFeeAnimFinished();
        }
        else
        {
            Assets.Scripts.Pool.Pool.Observer.FireEvent(new FailedToAcceptInviteEvent());
        }
    }

    private void HandleReject()
    {
        Assets.Scripts.Pool.Pool.Observer.FireEvent(new RejectInviteButtonPressed());
    }

    private void HandleConfirm()
    {
        Assets.Scripts.Pool.Pool.Observer.FireEvent(new OkInviteButtonPressedEvent());
    }

    private void HandleWaitForMeButton()
    {
        Assets.Scripts.Pool.Pool.Observer.FireEvent(new WaitForMeInviteButtonPressedEvent());
    }

    /// <summary>
    /// Fires the accepted-invite event; it is called directly from HandleAccept.
    /// </summary>
    private void HandlePayEntryFeeAnimFinished()
    {
        Assets.Scripts.Pool.Pool.Observer.FireEvent(new AcceptedInviteButtonPressedEvent());
    }

    /// <summary>
    /// Confirm-only messages confirm as their default, all others reject.
    /// </summary>
    public void CloseWithDefaultAction()
    {
        if (hasOnlyConfirm) HandleConfirm();
        else HandleReject();
    }

    private bool HasEnoughMoney()
    {
        // For a fee of 500 and 300 coins, the missing amount is 200, so this returns false. With
        // 500 coins it is 0, so it returns true.
        return CalculateMissingCoins(money.Amount) <= 0;
    }

    /// <summary>
    /// Returns the price minus the owner's coins. A positive result is the shortfall.
    /// </summary>
    long CalculateMissingCoins(long price)
    {
        long playerCoins = Assets.Scripts.Pool.Pool.Model.Owner.Coins;
        long totalCoins = playerCoins;

        return price - totalCoins;
    }
}
