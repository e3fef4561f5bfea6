/*
 * Event that carries a quick chat message id, stored as a short.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.Match
{
    class QuickChatMessagePressedEvent : AbstractEvent
    {
        public short Id;
        public QuickChatMessagePressedEvent(short id)
        {
            this.Id = id;
        }
    }
}
