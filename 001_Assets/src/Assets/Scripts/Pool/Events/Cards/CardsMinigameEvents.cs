
namespace Assets.Scripts.Pool.Events.Cards
{
    public class CardsMinigameLeftEvent : AbstractEvent
    {
        public CardsMinigameLeftEvent()
        {
        }
    }

    /// <summary>
    /// The minigames bar's cards button: the cards minigame is chosen.
    /// </summary>
    public class CardsMinigameOpenedEvent : AbstractEvent
    {
    }

    class CardsShuffledEvent : AbstractEvent
    {
        public CardsShuffledEvent()
        {
        }
    }
}
