/*
 * Event carrying the id of the cue to equip. The id is a long here, while buying uses a short.
 */
namespace Assets.Scripts.Pool.Events.UI
{
    internal class CueEquipButtonPressedEvent : AbstractEvent
    {
        public long CueId;

        public CueEquipButtonPressedEvent(long cueId)
        {
            CueId = cueId;
        }
    }
}
