/*
 * Non-persisting controller event with no payload. Its constructor writes a Unity log line every
 * time one is created.
 */
using Assets.Scripts.Common.Events;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.Match
{
    class PlaceBallRequestCtrlEvent : NonPersistingControllerEvent
    {
        public PlaceBallRequestCtrlEvent()
        {
            Debug.Log("PlaceBallRequestCtrlEvent created");
        }
    }
}
