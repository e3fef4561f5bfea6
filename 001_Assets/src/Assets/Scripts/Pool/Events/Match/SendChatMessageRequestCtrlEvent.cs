/*
 * Non-persisting controller event that requests sending a ChatMessage, stored as given in the
 * constructor.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Content;

namespace Assets.Scripts.Pool.Events.Match
{
    public class SendChatMessageRequestCtrlEvent : NonPersistingControllerEvent
    {
        public ChatMessage Message;

        public SendChatMessageRequestCtrlEvent(ChatMessage message)
        {
            this.Message = message;
        }
    }
}
