
namespace Assets.Scripts.Pool.Events.Cards
{
    public class CardsMinigameLeftEvent : AbstractEvent
    {
        public CardsMinigameLeftEvent()
        {
        }
    }

    class CardsShuffledEvent : AbstractEvent
    {
        public CardsShuffledEvent()
        {
        }
    }
}
