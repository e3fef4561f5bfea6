/*
 * Event with no payload, so the type alone is the signal.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.FriendDialogs
{
    class OkInviteButtonPressedEvent : AbstractEvent
    {
        public OkInviteButtonPressedEvent()
        {
        }
    }
}
