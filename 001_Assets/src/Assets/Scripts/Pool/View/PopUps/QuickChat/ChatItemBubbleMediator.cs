/*
 * One text quick-chat bubble. Init stores the message, the selection callback and the parent, then
 * sets the text; OnInit wires the button to report the message ID and re-applies the text if a
 * message is already set.
 */
using System;
using Drarorel.Multiplayer.Content;
using UnityEngine;

public class ChatItemBubbleMediator : MediatorWithView<Assets.Scripts.Pool.View.PopUps.QuickChat.ChatItemBubbleView>
{
    private ChatMessage message;

    private Action<short> onItemSelected;

    protected override void OnInit()
    {
        base.OnInit();

        AttachButtonListener(View.Button.gameObject, () =>
        {
            // Invokes onItemSelected with the message ID; Init must have run before the button is
            // pressed.
            onItemSelected.Invoke(message.ID);
        });
        if (message != null)
        {
            View.Text.text = message.Data;
        }
    }

    public void Init(ChatMessage message, Action<short> onItemSelected, GameObject parent)
    {
        this.onItemSelected = onItemSelected;
        // UIParent decides where the bubble is placed under the caller's parent.
        UIParent = parent.transform;
        this.message = message;
        View.Text.text = message.Data;
    }
}

namespace Assets.Scripts.Pool.View.PopUps.QuickChat
{
    public class ChatItemBubbleView : Common.View.Mediators.View
    {
        [SerializeField]
        public Drarorel.ClientSDK.Localization.LocalizableText Text;

        [SerializeField]
        public UnityEngine.UI.Button Button;
    }
}
