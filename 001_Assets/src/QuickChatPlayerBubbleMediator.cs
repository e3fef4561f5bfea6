/*
 * Shows one chat message as a bubble on the owner's or the opponent's side. Init must come first,
 * because it stores the message and picks the prefab. OnInit then fills the bubble with raw text,
 * a localizable quick phrase or an emoticon, and plays the appear animation. OnInit also schedules
 * the bubble's own Destroy after 4 seconds. Closing plays the hide animation before the base
 * close. SetNewPosition moves the end of the bubble's spike line. It can be called before or after
 * init, because the stored y is applied in OnInit.
 */
using Drarorel.Multiplayer.Content;
using UnityEngine;

public class QuickChatPlayerBubbleMediator : BaseMediator {
    private string textMessage;
    private ChatMessage message;
    [SerializeField]
    private GameObject BubbleSentOpponentPopUp;
    [SerializeField]
    private GameObject EmoticonSentOpponentPopUp;

    [SerializeField]
    private GameObject BubbleSentOwner;
    [SerializeField]
    private GameObject EmoticonSentOwner;

    private Animator anim;
    private bool fromOwner;
    private LineRenderer bubbleSpike;

    public void Init(ChatMessage message, bool fromOwner) {
        this.message = message;
        this.fromOwner = fromOwner;
        // Quick phrases and typed text use the text-bubble prefabs. Every other message type uses
        // the emoticon prefabs.
        bool IsTextMessage = this.message.Type == ChatMessageTypes.QuickPhrase || this.message.Type == ChatMessageTypes.TextMessage;

        if (fromOwner) {
            Prefab = IsTextMessage ? BubbleSentOwner : EmoticonSentOwner;
        } else {
            Prefab = IsTextMessage ? BubbleSentOpponentPopUp : EmoticonSentOpponentPopUp;
        }
    }

    protected override void OnInit() {
        bubbleSpike = this.GetComponentFromChildWithName<LineRenderer>("BubbleSpike");
        anim = UI.GetComponent<Animator>();

        if (message.Type == ChatMessageTypes.TextMessage) {
            var normalText = GetLocTextField("Text");
            if (normalText != null) {
                // Typed text is shown as-is rather than looked up for localization.
                normalText.Localizable = false;
                normalText.text = message.Data;
            }
        }
        if (message.Type == ChatMessageTypes.QuickPhrase) {
            var localizableText = GetLocTextField("Text");
            if (localizableText != null) {
                // Localization is left on here, so the quick phrase's Data goes through the
                // localizable text.
                localizableText.text = message.Data;
            }
        }
        if (message.Type == ChatMessageTypes.Icon) {
            GameObject go = GetChildGameObject("IconOwner");
            // message.Data names the emoticon prefab. For example, Data "smile" loads
            // "Prefabs/UI/GUIs/QuickChatMenu/Emoticons/smile".
            var path = string.Format("Prefabs/UI/GUIs/QuickChatMenu/Emoticons/{0}", message.Data);
            var icon = CommonLocator.Assets.GetPrefabByPath<GameObject>(path);

            InstantiateChild(icon, go.transform);
        }

        anim.SetBool("appear", true);
        anim.SetTrigger("show");

        base.OnInit();
        // Re-applies the y stored by any SetNewPosition call made before init.
        SetNewPosition(newPosition);

        // The bubble closes itself after 4 seconds.
        WaitFor(4, Destroy);
    }

    protected override void StartCloseAnimation() {
        // Skips the close if the bubble is already destroyed or already hidden, so the hide
        // animation is not replayed.
        if (Destroyed || !anim.GetBool("appear")) return;

        anim.SetBool("appear", false);
        anim.SetTrigger("show");

        // Gives the hide animation 0.3 seconds before the base close runs.
        WaitFor(0.3f, base.StartCloseAnimation);
    }

    private float newPosition;
    public void SetNewPosition(float y) {
        newPosition = y;
        if (!inited) return;

        // Sets point 1 of the spike. For the owner with y = 20 it goes to (-67, 20, 0); for the
        // opponent it goes to (67, 20, 0).
        bubbleSpike.SetPosition(1, new Vector3((fromOwner ? -67 : 67), y, 0f));
    }
}
