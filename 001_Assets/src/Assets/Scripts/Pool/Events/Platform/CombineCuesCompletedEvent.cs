/*
 * Event carrying a Cue and a source cue ID, both set once by its constructor.
 */
using Drarorel.Multiplayer.Products;

namespace Assets.Scripts.Pool.Events.Platform
{
    public class CombineCuesCompletedEvent : AbstractEvent
    {
        public Cue newCue;

        public long SourceCueID;
        public CombineCuesCompletedEvent(Cue newCue, long sourceCueID)
        {
            this.SourceCueID = sourceCueID;
            this.newCue = newCue;
        }
    }
}
