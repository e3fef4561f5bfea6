/*
 * Unity component for one player's match portrait, showing name, avatar, level, rank badge, move
 * timer and chat bubble. Init must be called before anything else. It records the starting world Y
 * of the portrait, name, star and slider elements, which ZoomIn, ZoomOut and SetActive use as
 * bases. It also subscribes to move-time and chat events, and OnDestroy removes those
 * subscriptions. SetActive switches between the highlighted look for the player on turn and a
 * dimmed look. Chat messages whose FromOwner matches IsOwners replace this portrait's bubble,
 * which then follows the portrait group while it is tweened.
 */
using Assets.Scripts.Pool;
using System;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Utils.Time;
using Drarorel.Multiplayer.Users;
using UnityEngine;
using UnityEngine.UI;

public class PlayerPortrait : MonoBehaviour
{
    public Image Portrait;
    [SerializeField]private Image portraitFrame;
    [SerializeField]private Image nameFrame;
    [SerializeField]private Text nameTxt;
    [SerializeField]private Text time;
    [SerializeField]private Slider sliderTime;
    [SerializeField]private Image starImg;
    [SerializeField]private Text starText;
    /// <summary>
    /// Taken from this object in Init; when absent, the timer percentage is simply not sent.
    /// </summary>
    private Animator _animator;

    [SerializeField] private GameObject PortraitGroup;
    [SerializeField] private GameObject NameGroup;
    [SerializeField] private GameObject TextimeGroup;


    private RectTransform portraitGroupRectTransform;
    private RectTransform nameGroupRectTransform;
    /// <summary>
    /// World-space Y values captured in Init: ZoomOut tweens back to them and ZoomIn adds offsets
    /// to them.
    /// </summary>
    private float portraitGroupStartPosY;
    private float nameGroupStartPosY;
    private float starStartPosY;
    private float starTextStartPosY;
    private float sliderTimeStartPosY;
    /// <summary>
    /// Distance the portrait group has moved from its starting Y, so a bubble created mid-zoom is
    /// placed in line with the portrait.
    /// </summary>
    private float bubbleAnchorY;

    private QuickChatPlayerBubbleMediator bubble;
    /// <summary>
    /// Set per portrait in the inspector; chat messages are routed by comparing it with FromOwner.
    /// </summary>
    [SerializeField] private bool IsOwners;

    public void Init()
    {
        portraitGroupRectTransform = PortraitGroup.GetComponent<RectTransform>();
        nameGroupRectTransform = NameGroup.GetComponent<RectTransform>();
        portraitGroupStartPosY = portraitGroupRectTransform.position.y;
        nameGroupStartPosY = nameGroupRectTransform.position.y;
        starStartPosY = starImg.rectTransform.position.y;
        starTextStartPosY = starText.rectTransform.position.y;
        sliderTimeStartPosY = sliderTime.GetComponent<RectTransform>().position.y;

        time.text = string.Empty;
        _animator = GetComponent<Animator>();
        Pool.Observer.AddListener<UpdateMoveTimeEvent>(HandleUpdateMoveTime);
        Pool.Observer.AddListener<ChatMessageEvent>(HandleChatMessage);
    }

    private void OnDestroy()
    {
        Pool.Observer.RemoveListener<UpdateMoveTimeEvent>(HandleUpdateMoveTime);
        Pool.Observer.RemoveListener<ChatMessageEvent>(HandleChatMessage);
    }

    /// <summary>
    /// Any bubble already held in the referenced field is destroyed first, so through this path
    /// each portrait keeps at most one bubble.
    /// </summary>
    private void CreateBubble(ref QuickChatPlayerBubbleMediator variable, ChatMessageEvent e)
    {
        if (variable != null)
        {
            variable.Destroy();
        }

        variable = Pool.UI.CreateView<QuickChatPlayerBubbleMediator>(gameObject, "QuickChatMenu", true);
        variable.Init(e.Message, e.FromOwner);
        variable.SetNewPosition(bubbleAnchorY);
    }

    /// <summary>
    /// The avatar loads asynchronously and only for a non-empty URL; otherwise the current Portrait
    /// sprite stays.
    /// </summary>
    public void SetUser(GameUser user)
    {
        nameTxt.text = user.Nick;
        if (!string.IsNullOrEmpty(user.Avatar))
        {
            Pool.Assets.GetSpriteFromUrl(user.Avatar, OnProfilePicLoaded);
        }
        starText.text = user.Level.ToString();
        starImg.sprite = Pool.Assets.GetRankBadgeSprite(user.Rank);
    }
    public void SetActive(bool isActive)
    {
        if (isActive)
        {
            Portrait.color = new Color(1F, 1F, 1F);
            portraitFrame.sprite = Pool.Assets.GetSpriteFromCollection("GuiTextures/Textures/GuiDefaultElements", "GuiPortraitActive");
            nameFrame.sprite = Pool.Assets.GetSpriteFromCollection("GuiTextures/Textures/GuiDefaultElements", "GUIPanelYellowSmall");
            nameTxt.color = new Color32(129, 31, 0, 255);

            time.gameObject.SetActive(true);
            sliderTime.gameObject.SetActive(true);
            // The slider starts full each turn; HandleUpdateMoveTime lowers it from there.
            sliderTime.value = 1;

            PortraitGroup.GetComponent<Animator>().Play("anim_guifocusscale");
            NameGroup.GetComponent<Animator>().Play("anim_guifocusscale");
            TextimeGroup.GetComponent<Animator>().Play("anim_guifocusscale");

            // Slider and time text go back to the slider's starting Y, keeping their current X.
            sliderTime.transform.position = new Vector3(sliderTime.GetComponent<RectTransform>().position.x, sliderTimeStartPosY, 0);
            time.transform.position = new Vector3(time.GetComponent<RectTransform>().position.x, sliderTimeStartPosY, 0);
        }
        else
        {
            portraitFrame.sprite = Pool.Assets.GetSpriteFromCollection("GuiTextures/Textures/GuiDefaultElements", "GuiPortraitInactive");
            nameFrame.sprite = Pool.Assets.GetSpriteFromCollection("GuiTextures/Textures/GuiDefaultElements", "GUIPanelBlueSmall");
            nameTxt.color = Color.black;
            time.gameObject.SetActive(false);
            sliderTime.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Tweens each element back over one second to the Y recorded in Init, keeping its current X.
    /// The 0-to-1 value tween exists only so OnBubbleTransformUpdate runs every frame and the
    /// bubble tracks the portrait.
    /// </summary>
    public void ZoomOut()
    {
        iTween.MoveTo(PortraitGroup, new Vector3(portraitGroupRectTransform.position.x, portraitGroupStartPosY, 0), 1f);
        iTween.MoveTo(NameGroup, new Vector3(nameGroupRectTransform.position.x, nameGroupStartPosY, 0), 1f);
        iTween.MoveTo(starImg.gameObject, new Vector3(starImg.rectTransform.position.x, starStartPosY, 0), 1f);
        iTween.MoveTo(starText.gameObject, new Vector3(starText.rectTransform.position.x, starTextStartPosY, 0), 1f);

        var timeTweenParams = iTween.Hash();
        timeTweenParams.Add("from", 0);
        timeTweenParams.Add("to", 1);
        timeTweenParams.Add("time", 1f);
        timeTweenParams.Add("onupdate", "OnBubbleTransformUpdate");

        iTween.ValueTo(gameObject, timeTweenParams);
    }
    /// <summary>
    /// Raises each element from its start Y by its scaled height plus its absolute anchored Y. For
    /// example, a height of 100, a scale of 0.8 and an anchoredPosition.y of -20 add 80 + 20 = 100.
    /// The star text reuses the star image's offset so both move together.
    /// </summary>
    public void ZoomIn()
    {
        var rt = portraitGroupRectTransform.rect;

        float heightOfPortraitForRebasingSecondary = rt.height * portraitGroupRectTransform.localScale.y
                                + (Math.Abs(portraitGroupRectTransform.anchoredPosition.y));

        iTween.MoveTo(PortraitGroup, new Vector3(portraitGroupRectTransform.position.x, portraitGroupStartPosY + heightOfPortraitForRebasingSecondary, 0), 1f);

        rt = nameGroupRectTransform.rect;
        float heightOfNameForRebasingSecondary = rt.height * nameGroupRectTransform.localScale.y
                                + (Math.Abs(nameGroupRectTransform.anchoredPosition.y));

        iTween.MoveTo(NameGroup, new Vector3(nameGroupRectTransform.position.x, nameGroupStartPosY + heightOfNameForRebasingSecondary, 0), 1f);

        float heightOfStarRebasingSecondary = starImg.rectTransform.rect.height * starImg.rectTransform.localScale.y
                                 + (Math.Abs(starImg.rectTransform.anchoredPosition.y));

        iTween.MoveTo(starImg.gameObject, new Vector3(starImg.rectTransform.position.x, starStartPosY + heightOfStarRebasingSecondary, 0), 1f);
        iTween.MoveTo(starText.gameObject, new Vector3(starText.rectTransform.position.x, starTextStartPosY + heightOfStarRebasingSecondary, 0), 1f);

        var timeTweenParams = iTween.Hash();
        timeTweenParams.Add("from", 0);
        timeTweenParams.Add("to", 1);
        timeTweenParams.Add("time", 1f);
        timeTweenParams.Add("onupdate", "OnBubbleTransformUpdate");

        iTween.ValueTo(gameObject, timeTweenParams);
    }

    /// <summary>
    /// The tween value is ignored; the anchor comes from the portrait group's current position,
    /// e.g. start Y 500 and current Y 600 give 100.
    /// </summary>
    private void OnBubbleTransformUpdate(float val)
    {
        bubbleAnchorY = portraitGroupRectTransform.position.y - portraitGroupStartPosY;
        if (bubble != null)
        {
            bubble.SetNewPosition(bubbleAnchorY);
        }
    }

    /// <summary>
    /// Skips a failed load, and a Portrait that is unset or already destroyed when the load
    /// finishes.
    /// </summary>
    private void OnProfilePicLoaded(Sprite s)
    {
        if (s != null && Portrait != null)
        {
            Portrait.sprite = s;
        }
    }

    private void HandleUpdateMoveTime(UpdateMoveTimeEvent e)
    {
        // A turnTimeRatio of 0.25 sets the slider to 0.75; the animator receives the slider's
        // normalized value.
        sliderTime.value =  1 - e.turnTimeRatio;

        if (_animator != null)
        {
            _animator.SetFloat("TimePercentage", sliderTime.normalizedValue);
        }

        // Negative times are clamped to zero before formatting.
        float fixedtime = e.time < 0 ? 0 : e.time;
        time.text = TimeUtil.GetTimeStamp(fixedtime);
    }

    private void HandleChatMessage(ChatMessageEvent e)
    {
        if (e.FromOwner == IsOwners)
        {
            CreateBubble(ref bubble, e);
        }
    }
}
