/*
 * Event carrying the short id of the collectible whose view button was pressed.
 */
namespace Assets.Scripts.Pool.Events.UI
{
    internal class SeeCollectibleButtonPressedEvent : AbstractEvent
    {
        public short CollectibleId;

        public SeeCollectibleButtonPressedEvent(short collectibleId)
        {
            CollectibleId = collectibleId;
        }
    }
}
