/*
 * Drives the pre-match screen. OnInit spawns AnimPrefab, which supplies clouds and a dedicated
 * camera; it then hides the main camera, shows the owner's portrait and listens for three
 * matchmaking events. Opponent details arrive in one of two ways. An invite status change gives a
 * name, country and flag, with the rank widgets hidden. A completed handshake gives the full
 * profile, the entry fees and a tweened reward counter. Avatars load asynchronously, and their
 * callbacks check UI before touching the view. DoDestroy reverses OnInit: it destroys the prefab
 * instance, restores the main camera at the pre-match camera's final pose and removes the
 * listeners.
 */
using Assets.Scripts.Pool;
using System;
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Events.PreMatch;
using Assets.Scripts.Pool.Events.Friends;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.View.PopUps;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Users;
using UnityEngine;
using UnityEngine.UI;
using Drarorel.ClientSDK.Localization;
using Drarorel.Multiplayer.Friends;
using Drarorel.ClientSDK.Core.Tweener;
using Assets.Scripts.Pool.Controller.AppFsm;

namespace Assets.Scripts.Pool.View.PopUps.PrematchPopUp
{
    /// <summary>
    /// The mediator fills some widgets through these fields and finds others by child name inside
    /// the portraits.
    /// </summary>
    public class PreMatchGuiView : Assets.Scripts.Common.View.Mediators.View
    {
        public GameObject OwnerPortrait; 
        public Image OwnerImage;
        
        public GameObject Info;

        public GameObject RewardGroup;
        public Text RewardAmountText;
        public Text EntryFeePlayerAmountText;
        public Text EntryFeeOpponentAmountText;

        public GameObject OpponentPortrait;
        public Image OpponentImage;
        /// <summary>
        /// Receives the "show" trigger once the opponent's avatar sprite has arrived.
        /// </summary>
        public Animator OpponentPortraitAnimator;
    }
}


/// <summary>
/// Mediator that owns the pre-match camera, the cloud animation and the filling of both portraits
/// for the lifetime of the pre-match screen.
/// </summary>
public class PreMatchGuiMediator : MediatorWithView<Assets.Scripts.Pool.View.PopUps.PrematchPopUp.PreMatchGuiView>
{
    /// <summary>
    /// The prefab must contain children named "Clouds" (with an Animator) and "CameraPrematch"
    /// (with an Animator and a CameraAnimation).
    /// </summary>
    [ Header("CustomSettings")]
    [ SerializeField]
    GameObject AnimPrefab;
    
    /// <summary>
    /// Raised once, when the pre-match camera's opening animation completes; it is null-checked, so
    /// no subscriber is required.
    /// </summary>
    public Action OnCamOpenAnimComplete;
    public Action OnCamCloseAnimComplete;

    /// <summary>
    /// Instance of AnimPrefab; it is owned by this mediator and destroyed in DoDestroy.
    /// </summary>
    GameObject cloudsGroup;
    GameObject clouds;
    GameObject preMatchCam;
    /// <summary>
    /// Cached because Camera.main only finds enabled cameras, so after deactivation this field is
    /// the only way to re-enable it.
    /// </summary>
    Camera mainCamera;

    /// <summary>
    /// Reward counter duration in seconds; it is converted to milliseconds for the tween.
    /// </summary>
    [ SerializeField]
    private float RewardAnimationTime = 2.0f; 

    protected override void OnInit()
    {
        base.OnInit();
        cloudsGroup = (GameObject)GameObject.Instantiate(AnimPrefab);
        clouds = GetChildGameObject(cloudsGroup, "Clouds");
        preMatchCam = GetChildGameObject(cloudsGroup, "CameraPrematch");
        preMatchCam.SetActive(true);

        // Camera.main must be read before the next line deactivates it.
        mainCamera = Camera.main;
        // With the main camera off, the prefab's pre-match camera does the rendering.
        mainCamera.gameObject.SetActive(false);

        // Show my face initially
        View.OwnerPortrait.SetActive(true);
        View.OpponentPortrait.SetActive(false);
        View.Info.SetActive(false);

        // The owner's portrait is already visible; OnOwnerPicLoaded swaps in the sprite when the
        // load completes.
        Pool.Assets.GetSpriteFromUrl(Pool.Model.Owner.Avatar, OnOwnerPicLoaded);
        
        preMatchCam.GetComponent<Animator>().SetTrigger("Show");
        clouds.GetComponent<Animator>().SetTrigger("Show");

        // The handler unsubscribes itself, so OnCamOpenAnimComplete fires once per OnInit.
        preMatchCam.GetComponent<CameraAnimation>().OnAnimationComplete += OnCamOpenAnimCompleteInternal;

        // Set my info
        SetUserInfo(Player.Owner, Pool.Model.Owner);

        // Each listener added here is removed again in DoDestroy.
        Pool.Observer.AddListener<OpponentAssignedEvent>(HandleOpponentAssigned);
        Pool.Observer.AddListener<InviteStatusChangedEvent>(HandleInviteStatusChanged);
        Pool.Observer.AddListener<HandshakeDoneEvent>(HandleHandshakeDone);
    }


    /// <summary>
    /// Hides only the opponent portrait; the texts and sprite set earlier stay as they were.
    /// </summary>
    public void Reset()
    {
        View.OpponentPortrait.SetActive(false);
    }

    void OnCamOpenAnimCompleteInternal()
    {
        if(OnCamOpenAnimComplete != null)
        {
            OnCamOpenAnimComplete();
        }

        preMatchCam.GetComponent<CameraAnimation>().OnAnimationComplete -= OnCamOpenAnimCompleteInternal;
    }

    /// <summary>
    /// Fills the opponent from the model, starts loading the opponent's avatar and starts the
    /// reward display.
    /// </summary>
    void HandleHandshakeDone(HandshakeDoneEvent e)
    {
        SetUserInfo(Player.Opponent, Pool.Model.Opponent);

        Pool.Assets.GetSpriteFromUrl(Pool.Model.Opponent.Avatar, OnOpponentPicLoaded);

        int entryFee = MatchExt.GetStage(Pool.Model.Match).EntryFee.Amount;

        // Reset to "0" so no stale value shows before the first tween update.
        View.RewardAmountText.text = "0";

        // Counts linearly from 0 to twice the entry fee over RewardAnimationTime. For example, a
        // fee of 50 and 2 seconds tween 0→100 over 2000 ms; the int cast truncates, so 37.8 shows
        // as "37".
        TweenerHelper.CustomUpdate(gameObject, delegate (float f)
        {
            View.RewardAmountText.text = ((int)f).ToString();
        }, 0f, (2 * entryFee) , (int)(RewardAnimationTime * 1000.0f), null, Easing.Linear);

        View.RewardGroup.SetActive(true);

        // Both players pay the same fee, shown on both sides.
        View.EntryFeePlayerAmountText.text = entryFee.ToString();
        View.EntryFeeOpponentAmountText.text = entryFee.ToString();

        Pool.Sfx.PlaySoundOnCam(SfxType.MenuAndSystem.CoinsTransfer);
    }

    void HandleOpponentAssigned(OpponentAssignedEvent e)
    {
        // Requests the opponent's avatar without a callback; nothing in the view changes here.
        Pool.Assets.GetSpriteFromUrl(e.Opponent.Avatar);
    }

    void HandleInviteStatusChanged(InviteStatusChangedEvent e)
    {
        // Status changes that carry no friend are ignored.
        if (e.Friend == null)
        {
            return;
        }

        Pool.Assets.GetSpriteFromUrl(e.Friend.Avatar, OnOpponentPicLoaded);

        SetFriendInfo(e.Friend);
    }

    void OnOwnerPicLoaded(Sprite s)
    {
        // Loads finish asynchronously, so the UI may already be gone; return without touching it.
        if(UI == null)
        {
            return;
        }

        // An empty avatar URL keeps the portrait's default image instead of the loaded sprite.
        if (!string.IsNullOrEmpty(Pool.Model.Owner.Avatar))
        {
            View.OwnerImage.sprite = s;
        }
    }

    void OnOpponentPicLoaded(Sprite s)
    {
        if (UI == null)
        {
            return;
        }

        // The opponent portrait only becomes visible once a picture has arrived.
        View.OpponentPortrait.SetActive(true);
        View.OpponentImage.sprite = s;

        View.OpponentPortraitAnimator.SetTrigger("show");
    }

    protected override void DoDestroy()
    {
        // Unity defers Object.Destroy to the end of the frame, so preMatchCam's transform can
        // still be read on the next lines.
        GameObject.Destroy(cloudsGroup);

        // Placing the main camera at the pre-match camera's final pose avoids a visible jump when
        // it takes over.
        mainCamera.transform.position = preMatchCam.transform.position;
        mainCamera.transform.rotation = preMatchCam.transform.rotation;
        mainCamera.gameObject.SetActive(true);

        Pool.Observer.RemoveListener<HandshakeDoneEvent>(HandleHandshakeDone);
        Pool.Observer.RemoveListener<OpponentAssignedEvent>(HandleOpponentAssigned);
        Pool.Observer.RemoveListener<InviteStatusChangedEvent>(HandleInviteStatusChanged);
    }

    /// <summary>
    /// Chooses the owner or opponent widget set. Name, country, flag and level texts have
    /// side-specific names and are searched across the whole UI. Rank, position, star and shadow
    /// share names, so they are searched only inside the chosen portrait.
    /// </summary>
    void SetUserInfo(Player type, Assets.Scripts.Pool.Service.DrarorelPlatform.PoolGameUser user)
    {
        GameObject go = type == Player.Owner ? View.OwnerPortrait : View.OpponentPortrait;

        Text nameText = type == Player.Owner ? this.GetComponentFromChildWithName<Text>("OwnerTextName") : this.GetComponentFromChildWithName<Text>("OpponentTextName");
        Text countryText = type == Player.Owner ? this.GetComponentFromChildWithName<Text>("OwnerTextCountry") : this.GetComponentFromChildWithName<Text>("OpponentTextCountry");
        Image flagImage = type == Player.Owner ? this.GetComponentFromChildWithName<Image>("OwnerImageFlag") : this.GetComponentFromChildWithName<Image>("OpponentImageFlag");

        LocalizableText rankText = this.GetComponentFromChildWithName<LocalizableText>("TextRank", go);
        LocalizableText globalPositionText = this.GetComponentFromChildWithName<LocalizableText>("TextGlobalPositionValue", go);

        Image rankStarImage = this.GetComponentFromChildWithName<Image>("RankStar", go);
        Text rankLevelText = type == Player.Owner ? this.GetComponentFromChildWithName<Text>("OwnerTextRank") : this.GetComponentFromChildWithName<Text>("OpponentTextRank");

        Image imageShadow = this.GetComponentFromChildWithName<Image>("ImageShadow", go);     
        

        nameText.text = user.Nick;

        // With no country code, the country text and flag keep their previous values.
        if (user.GeoLocationAlpha3 != null)
        {
            countryText.text = user.GeoLocationAlpha3;
            flagImage.sprite = Pool.Assets.GetFlagSprite(user.GeoLocationAlpha3.ToLower());
        }

        rankText.text = Pool.Defs.XpValues.GetRankById(user.Rank).Name;
        rankStarImage.sprite = Pool.Assets.GetRankBadgeSprite(user.Rank);
        rankLevelText.text = user.Level.ToString();
        
        // Fills token "0" of the localized global-position text.
        globalPositionText.SetLocalTokenValue("0", user.GlobalPosition.ToString());

        // Re-enables widgets that SetFriendInfo may have hidden on the opponent portrait.
        imageShadow.gameObject.SetActive(true);
        rankText.gameObject.SetActive(true);
        rankStarImage.gameObject.SetActive(true);
        rankLevelText.gameObject.SetActive(true);
        globalPositionText.gameObject.SetActive(true);
        go.gameObject.SetActive(true);
    }

    /// <summary>
    /// Fills the opponent side from an invited friend: name, country and flag only. The rank,
    /// position, star, shadow and level widgets are hidden, and SetUserInfo turns them back on.
    /// </summary>
    void SetFriendInfo(UserFriend friend)
    {
        Text nameText = this.GetComponentFromChildWithName<Text>("OpponentTextName");      
        Text countryText = this.GetComponentFromChildWithName<Text>("OpponentTextCountry");
        Image flagImage = this.GetComponentFromChildWithName<Image>("OpponentImageFlag");      

        nameText.text = friend.Nick;
        countryText.text = friend.Location.Country;
        flagImage.sprite = Pool.Assets.GetFlagSprite(friend.Location.Country.ToLower());

        this.GetComponentFromChildWithName<LocalizableText>("TextRank", View.OpponentPortrait).gameObject.SetActive(false);
        this.GetComponentFromChildWithName<LocalizableText>("TextGlobalPositionValue", View.OpponentPortrait).gameObject.SetActive(false);

        this.GetComponentFromChildWithName<Image>("RankStar", View.OpponentPortrait).gameObject.SetActive(false);
        this.GetComponentFromChildWithName<Image>("ImageShadow", View.OpponentPortrait).gameObject.SetActive(false);
        this.GetComponentFromChildWithName<Text>("OpponentTextRank").gameObject.SetActive(false);

    }

    /// <summary>
    /// Selects which portrait's widgets SetUserInfo fills.
    /// </summary>
    enum Player
    {
        Owner,
        Opponent
    }
}
