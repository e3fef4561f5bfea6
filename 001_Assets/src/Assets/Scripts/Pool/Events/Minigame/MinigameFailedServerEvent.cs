/*
 * Controller event with no payload, so the type alone is the signal.
 */
using Assets.Scripts.Common.Events;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.Minigame
{
    class MinigameFailedServerEvent : AbstractControllerEvent
    {
        public MinigameFailedServerEvent()
        {
        }
    }
}
