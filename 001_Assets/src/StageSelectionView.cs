/*
 * Holds references to the stage-selection screen's widgets, grouped by inspector headers, for the
 * mediator to fill in, plus two helpers that change button interactivity and the art's tint in
 * bulk.
 */
using Assets.Scripts.Common.View.Mediators;
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using UnityEngine.UI;

public class StageSelectionView : View
{
    [Header("Buttons")]
    public Button PreviousButton;
    public Button NextButton;
    public Button PlayButton;
    public Button FriendMatchButton;
    public Button BackButton;
    public Button PayUnlockButton;
    public Button BenefitsButton;

    [Header("Reward")]
    public Text RewardText;

    [Header("Price")]
    public Image PriceImage;
    public Text PriceText;

    [Header("Header")]
    public Image StageArtImage;

    [Header("Misc")]
    public Selectable TouchpadSelectable;

    /// <summary>
    /// Shown only while the selected stage is unlocked; the Locked groups below are toggled the
    /// opposite way.
    /// </summary>
    [Header("UnLocked")] 
    public GameObject PriceGroup;
    public GameObject BottomMenuGroup;

    [Header("Locked")]
    public GameObject LockGroup;
    public GameObject UnlockBottomMenuGroup;
    
    public Image RankImage;
    public Text RankText;
    public Text UnlockPriceText;
    public Image UnlockCashImage;
    public Image UnlockCoinsImage;
    public LocalizableText UnlockText;

    /// <summary>
    /// Covers five buttons; PayUnlockButton and BenefitsButton keep their current state.
    /// </summary>
    public void SetButtonsInteractive(bool value)
    {
        PreviousButton.interactable = value;
        NextButton.interactable = value;
        PlayButton.interactable = value;
        FriendMatchButton.interactable = value;
        BackButton.interactable = value;
    }

    public void SetImageDarkened(bool value)
    {
        // A black tint renders the sprite fully black; white shows its own colors.
        StageArtImage.color = value ? Color.black : Color.white;
    }
}
