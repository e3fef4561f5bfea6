/*
 * Drives the pre-match connecting pop-up, which shows a lobby-timeout progress bar, a status text
 * key and a portrait of the opponent or invited friend. Event handlers registered in the
 * constructor update shared fields (the text key, the avatar URL and the timer target), and
 * UpdateUI pushes those fields onto the widgets. OnInit looks up the widgets, so setters and
 * events that arrive earlier only store their values, and OnInit applies them. A coroutine run
 * through the shared CoroutineManager swaps the invite text after a delay, and any later invite
 * status cancels it.
 */
using Assets.Scripts.Pool;
using System.Collections;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Friends;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Drarorel.ClientSDK.Localization;
using Drarorel.Multiplayer.Users;
using Drarorel.SDK;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Pool.Events.PreMatch;
using Drarorel.ClientSDK.Core;
using UnityEngine.iOS;
using Assets.Scripts.Pool.View.PopUps.ConnectingPopUp;

public class ConnectingPopUpMediator : BaseMediator
{
    private Image opponentImage;
    private GameObject picturesOnTV;
    private GameObject tvFrame;

    /// <summary>
    /// Starts at float.MaxValue so the slider stays near zero until a lobby timeout event gives a
    /// real target.
    /// </summary>
    private float localTimeTarget;

    private float lobbyTime = 0;

    private bool lobbyProgressSliderEnabled;
    private Slider lobbyProgressSlider;

    private bool backButtonEnable;
    private GameObject backButton;

    private string tvAvatar;
    private string tvTextKey;
    private LocalizableText tvText;

    private Coroutine inviteTextCoroutine;

    public ConnectingPopUpMediator()
    {
        lobbyTime = 0;
        localTimeTarget = float.MaxValue;
        // These three listeners are removed again in DoDestroy.
        Pool.Observer.AddListener<LobbyTimeoutUpdatedEvent>(HandleLobbyTimeoutUpdated);
        Pool.Observer.AddListener<HandshakeDoneEvent>(HandleHandshakeDone);
        Pool.Observer.AddListener<InviteStatusChangedEvent>(HandleInviteStatusChanged);
    }

    private void Update()
    {
        // Fill ratio example: with a 30 second timeout, after 15 seconds the value is 15 / 30 =
        // 0.5.
        lobbyTime += Time.deltaTime;
        lobbyProgressSlider.value = lobbyTime / localTimeTarget;
    }

    protected override void OnInit()
    {
        this.GetComponentFromChildWithName<Animator>("Signal").SetTrigger("Show");

        backButton = GetComponentFromChildWithName<BackButtonView>("ButtonBack").gameObject;
        // Applies any visibility value that was set before the widgets existed.
        backButton.SetActive(backButtonEnable);

        tvText = this.GetComponentFromChildWithName<LocalizableText>("TextPleaseWait");

        lobbyProgressSlider = this.GetComponentFromChildWithName<Slider>("SliderSearch");
        lobbyProgressSlider.gameObject.SetActive(lobbyProgressSliderEnabled);

        opponentImage = this.GetComponentFromChildWithName<Image>("Portrait");
        opponentImage.gameObject.SetActive(false);

        tvFrame = this.GetChildGameObject("TV");
        picturesOnTV = this.GetChildGameObject("Mask");
        picturesOnTV.SetActive(true);
        // Applies the text key and visibility flags that were stored before OnInit ran.
        UpdateUI();

        base.OnInit();

        AttachButtonListener("ButtonBack", () => { Pool.Observer.FireEvent(new Assets.Scripts.Pool.Events.BackButtonPressedEvent()); });
    }

    /// <summary>
    /// Safe to call before OnInit because UpdateUI skips widgets that are still null, and OnInit
    /// applies the stored value later.
    /// </summary>
    public void SetBackButtonEnabled(bool value)
    {
        backButtonEnable = value;
        UpdateUI();
    }

    public void SetTimeSliderEnabled(bool value)
    {
        lobbyProgressSliderEnabled = value;
        UpdateUI();
    }

    /// <summary>
    /// Loads the opponent's avatar asynchronously; OnOpponentPicLoaded shows it when it arrives.
    /// </summary>
    private void HandleHandshakeDone(HandshakeDoneEvent e)
    {
        tvAvatar = Pool.Model.Opponent.Avatar;
        Pool.Assets.GetSpriteFromUrl(tvAvatar, OnOpponentPicLoaded);
    }

    private void HandleLobbyTimeoutUpdated(LobbyTimeoutUpdatedEvent e)
    {
        // Restarting the elapsed time makes the slider refill from zero against the new timeout.
        lobbyTime = 0;
        localTimeTarget = e.timeoutInSeconds;
    }

    private void HandleInviteStatusChanged(InviteStatusChangedEvent e)
    {
        // With no friend on the event, the previously stored avatar URL is loaded again.
        if (e.Friend != null)
        {
            tvAvatar = e.Friend.Avatar;
        }
        Pool.Assets.GetSpriteFromUrl(tvAvatar, OnOpponentPicLoaded);

        if (e.InviteMessageType == FriendInviteMessageType.Sending)
        {
            tvTextKey = "PopUps/ConnectingPopUp/PrematchSearchingPopUp/TextSendingMessage";
            KillUpdateInviteCoroutine();
            // Any earlier timer is killed first so only one delayed text swap is pending; the
            // friend's status is captured now, not re-read after the delay.
            inviteTextCoroutine = SingletonMono<CoroutineManager>.Instance.RunCoroutine(UpdateInviteSendText(5f, e.Friend.StateStatus));
        }
        else if (e.InviteMessageType == FriendInviteMessageType.InviteWaitForReconfirmation)
        {
            tvTextKey = "PopUps/ConnectingPopUp/PrematchSearchingPopUp/TextIamPlaying";
            // Cancelling the pending swap keeps the delayed sending text from overwriting this
            // newer key.
            KillUpdateInviteCoroutine();
        }
        else if (e.InviteMessageType == FriendInviteMessageType.StartMatch)
        {
            tvTextKey = "PopUps/ConnectingPopUp/PrematchSearchingPopUp/TextPleaseWaitFriendConnect";
            KillUpdateInviteCoroutine();
        }

        UpdateUI();
    }

    /// <summary>
    /// After the delay, picks the follow-up text from the status captured when the invite was sent.
    /// </summary>
    private IEnumerator UpdateInviteSendText(float secs, UserStatus status)
    {
        yield return new WaitForSeconds(secs);

        if (status == UserStatus.Online)
        {
            tvTextKey = "PopUps/ConnectingPopUp/PrematchSearchingPopUp/TextPushNotifSent";
        }
        else
        {
            tvTextKey = "PopUps/ConnectingPopUp/PrematchSearchingPopUp/TextPleaseWaitFriend";
        }

        // Clears the handle so a later KillUpdateInviteCoroutine does not try to stop a finished
        // coroutine.
        inviteTextCoroutine = null;
        UpdateUI();
    }

    private void KillUpdateInviteCoroutine()
    {
        if (inviteTextCoroutine != null)
        {
            SingletonMono<CoroutineManager>.Instance.KillCoroutine(inviteTextCoroutine);
            inviteTextCoroutine = null;
        }
    }

    private void OnOpponentPicLoaded(Sprite s)
    {
        // The load can finish before OnInit has found these children, so the callback is ignored
        // in that case.
        if (picturesOnTV == null || opponentImage == null)
        {
            return;
        }

        // Hides the TV placeholder and frame so the loaded portrait replaces them.
        picturesOnTV.SetActive(false);
        tvFrame.SetActive(false);
        opponentImage.sprite = s;
        opponentImage.gameObject.SetActive(true);
    }

    protected override void DoDestroy()
    {
        Pool.Observer.RemoveListener<InviteStatusChangedEvent>(HandleInviteStatusChanged);
        Pool.Observer.RemoveListener<LobbyTimeoutUpdatedEvent>(HandleLobbyTimeoutUpdated);
        Pool.Observer.RemoveListener<HandshakeDoneEvent>(HandleHandshakeDone);

        base.DoDestroy();
    }

    private void UpdateUI()
    {
        if (tvText != null)
        {
            // Assigns the stored key, not a translated string, to the localizable text.
            tvText.text = tvTextKey;
        }

        if (lobbyProgressSlider != null)
        {
            lobbyProgressSlider.gameObject.SetActive(lobbyProgressSliderEnabled);
        }

        if (backButton != null)
        {
            backButton.SetActive(backButtonEnable);
        }
    }

    /// <summary>
    /// States other than the four listed leave the current text key unchanged.
    /// </summary>
    public void SetUIByState(PreMatchState state)
    {
        if (state == PreMatchState.LobbyPvEEntered)
        {
            tvTextKey = "PopUps/ConnectingPopUp/PrematchSearchingPopUp/TextPVESync";
        }
        else if (state == PreMatchState.FriendRespondWaiting)
        {
            tvTextKey = "PopUps/ConnectingPopUp/PrematchSearchingPopUp/TextSendingMessage";
        }
        else if (state == PreMatchState.LobbyPvPEntered)
        {
            tvTextKey = "PopUps/ConnectingPopUp/PrematchSearchingPopUp/TextPleaseWait";
        }
        else if (state == PreMatchState.LobbyWithFriendEntered)
        {
            tvTextKey = "PopUps/ConnectingPopUp/PrematchSearchingPopUp/TextPleaseWaitFriendConnect";
        }

        UpdateUI();
    }
}
