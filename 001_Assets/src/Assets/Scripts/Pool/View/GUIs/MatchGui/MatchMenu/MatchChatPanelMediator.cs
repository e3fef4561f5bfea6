/*
 * Builds the in-match quick chat panel: one clickable item per emoticon and per text message from
 * the owner's inventory, plus a free-text field shown only when a match is loaded and the owner is
 * friends with the opponent. Each item is created through Pool.UI and given
 * HandleChatMessageButtonClicked as its callback. Choosing any item fires a quick chat event with
 * that item's id and then destroys the whole panel. Free text takes the same fire-then-destroy
 * path with a custom message event.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Content;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.GUIs.MatchGui.MatchMenu
{
    class MatchChatPanelMediator : MediatorWithView<MatchChatPanelView>, IMatchMenuMediator
    {
        public const string EMOTIONS_PATH = "Prefabs/UI/GUIs/QuickChatMenu/Emoticons/";
        public const string BUBBLE_PATH = "Prefabs/UI/GUIs/QuickChatMenu/BubbleNew";

        private List<ChatItemEmotionMediator> emoticonObjects;
        private List<ChatItemBubbleMediator> bubbleObjects;

        protected override void OnInit()
        {
            this.emoticonObjects = new List<ChatItemEmotionMediator>();
            this.bubbleObjects = new List<ChatItemBubbleMediator>();

            this.InitEmotions(Pool.Model.Inv.GetMessagesByType(ChatMessageTypes.Emoticon));
            this.InitMessages(Pool.Model.Inv.GetMessagesByType(ChatMessageTypes.Text));

            // Match is checked first, so outside a match the opponent lookup is skipped and the
            // input field is hidden.
            bool friendship = Pool.Model.Match != null && Pool.Model.Owner.IsFriendWith(Pool.Model.Match.GetOpponent().UserID);

            if (friendship)
            {
                this.AttachButtonListener(this.View.SendButton.gameObject, () => HandleCustomChatMessageButtonClicked());

                // The send button and ending the edit both send the trimmed text, and either one
                // destroys the panel afterwards.
                this.View.Input.onEndEdit.AddListener(o => HandleCustomChatMessageButtonClicked());
            }
            else
            {
                this.View.Input.gameObject.SetActive(false);
            }

            base.OnInit();
        }

        public void InitEmotions(IList<ChatMessage> emotions)
        {
            foreach (var emoticion in emotions)
            {
                var emoticonMediator = Pool.UI.CreateView<ChatItemEmotionMediator>(this.View.EmoticonsParent, "QuickChatMenu", true);
                emoticonMediator.Init(emoticion, this.HandleChatMessageButtonClicked, this.View.EmoticonsParent);

                this.emoticonObjects.Add(emoticonMediator);
            }
        }

        public void InitMessages(IList<ChatMessage> messages)
        {
            // Without this return, the modulo below would divide by zero.
            if (this.View.MessagesParents.Count == 0)
            {
                return;
            }
            var i = 0;
            foreach (var message in messages)
            {
                // Text bubbles are spread round-robin over the parents; with two parents and five
                // messages they land on parents 0, 1, 0, 1, 0.
                var bubbleParent = View.MessagesParents[i % this.View.MessagesParents.Count];

                var bubbleMediator = Pool.UI.CreateView<ChatItemBubbleMediator>(bubbleParent, "QuickChatMenu", false);
                bubbleMediator.Init(message, HandleChatMessageButtonClicked, bubbleParent);

                this.bubbleObjects.Add(bubbleMediator);
                i++;
            }
        }

        private void HandleChatMessageButtonClicked(short messageId)
        {
            Pool.Observer.FireEvent(new QuickChatMessagePressedEvent(messageId));
            // The panel closes right after the event, so each opening allows one selection.
            this.Destroy();
        }

        private void HandleCustomChatMessageButtonClicked()
        {
            Pool.Observer.FireEvent(new CustomChatMessagePressedEvent(View.Input.text.Trim()));
            this.Destroy();
        }

        /// --------------------------------------------------------------
        /// -- IMatchMenuMediator
        /// --------------------------------------------------------------

        public RectTransform BoundingRectangle()
        {
            // Gives the match menu the area the panel covers.
            return this.View.BoundingTransform;
        }
    }
}
