/*
 * Payload-free controller event signalling that the lobby was left. Constructing it writes a debug
 * log line.
 */
using Assets.Scripts.Common.Events;
using UnityEngine;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform
{
    internal class LobbyLeftCtrlEvent : AbstractControllerEvent
    {
        public LobbyLeftCtrlEvent()
        {
            Debug.Log(" new LobbyLeftCtrlEvent");
        }
    }
}
