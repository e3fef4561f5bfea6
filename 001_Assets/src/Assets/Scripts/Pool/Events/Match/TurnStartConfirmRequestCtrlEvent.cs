/*
 * Non-persisting controller event that asks for confirmation of the turn with the given int id.
 */
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Events.Match
{
    class TurnStartConfirmRequestCtrlEvent : NonPersistingControllerEvent
    {
        public int TurnId;

        public TurnStartConfirmRequestCtrlEvent(int turnId)
        {
            TurnId = turnId;
        }
    }
}
