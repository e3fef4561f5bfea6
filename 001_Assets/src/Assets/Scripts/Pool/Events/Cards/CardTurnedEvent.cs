using Drarorel.Gameplay;
using Drarorel.Gameplay.Events;

namespace Assets.Scripts.Pool.Events.Cards
{
    class CardTurnedEvent : AbstractEvent
    {
        public CardTurnedEvent()
        {
        }
    }
}
