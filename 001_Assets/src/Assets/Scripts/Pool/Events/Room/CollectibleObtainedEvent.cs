using Drarorel.Multiplayer.Products;

namespace Assets.Scripts.Pool.Events.Room
{
    /// <summary>
    ///     Dispatched when the local player obtains a collectible.
    /// </summary>
    public class CollectibleObtainedEvent : AbstractEvent
    {
        /// <summary>
        /// May be null if the sender passes null; the constructor does no check.
        /// </summary>
        public Collectible Collectible;

        /// <param name="c">The Collectible that was obtained by the player.</param>
        public CollectibleObtainedEvent(Collectible c)
        {
            Collectible = c;
        }
    }
}
