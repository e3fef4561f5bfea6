/*
 * Event carrying only the ID of one cue.
 */
namespace Assets.Scripts.Pool.Events.User
{
    public class CueRemovedEvent : AbstractEvent
    {
        public long cueID;

        public CueRemovedEvent(long cueID)
        {
            this.cueID = cueID;
        }
    }
}
