/*
 * Event carrying the short stage id after a stage change.
 */
namespace Assets.Scripts.Pool.Events.PreMatch
{
    public class StageChangedEvent : AbstractEvent
    {
        public short StageId;

        public StageChangedEvent(short id)
        {
            StageId = id;
        }
    }
}
