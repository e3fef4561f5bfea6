/*
 * Holds the scene references of the friend invitation pop-up. DialogFriendMessagesPopUpMediator
 * shows or hides the buttons and the fee group and fills in the name, header, note, fee amount and
 * portrait.
 */
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using UnityEngine.UI;

public class DialogFriendMessagesPopUpView : MonoBehaviour
{
    [Header("Buttons")] 
    public Button AcceptButton;
    public Button RejectButton;
    public Button OkButton;
    public Button WaitForMeButton;

    [Header("Friend components")]
    public Image PortraitImage;
    public Text FriendNameText;

    [Header("Headers")]
    public LocalizableText Header;

    [Header("Fee")]
    public LocalizableText NoteText;
    public LocalizableText FeeText;
    public Text FeeAmountText;
    public Image FeeCurrencyImage;

    public GameObject FeeGroup;
}
