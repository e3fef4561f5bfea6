/*
 * Controller event that carries a minigame result as a CustomTable, stored by reference as given.
 */
using Assets.Scripts.Common.Events;
using Drarorel;
using Drarorel.Collections;

namespace Assets.Scripts.Pool.Events.Minigame
{
    class MinigameResultServerEvent : AbstractControllerEvent
    {
        public CustomTable Result;

        public MinigameResultServerEvent(CustomTable result)
        {
            this.Result = result;
        }
    }
}
