
/*
 * Event carrying one integer card index, set by the constructor.
 */
namespace Assets.Scripts.Pool.Events.Cards
{
    class CardSelectedEvent : AbstractEvent
    {
        public int CardIndex;

        public CardSelectedEvent(int cardIndex)
        {
            this.CardIndex = cardIndex;
        }
    }
}
