/*
 * Controller event with no payload, so the type alone is the request.
 */
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Events.Friends
{
    class CancelInviteRequestCtrlEvent : AbstractControllerEvent
    {
        public CancelInviteRequestCtrlEvent()
        {

        }
    }
}
