/*
 * Payload-free controller event requesting to leave the lobby. Constructing it writes a debug log
 * line.
 */
using Assets.Scripts.Common.Events;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.PreMatch
{
    internal class LeaveLobbyRequestCtrlEvent : AbstractControllerEvent
    {
        public LeaveLobbyRequestCtrlEvent()
        {
            Debug.Log(" new LeaveLobbyRequestCtrlEvent");
        }
    }
}
