
/*
 * Field-less event; its arrival alone is the signal.
 */
namespace Assets.Scripts.Pool.Events.Cards
{
    class CardTurnedEvent : AbstractEvent
    {
        public CardTurnedEvent()
        {
        }
    }
}
