/*
 * Event holding a reference to the Cue that changed, set by its constructor.
 */
using Drarorel.Multiplayer.Products;

namespace Assets.Scripts.Pool.Events.Club
{
    public class CueChangedEvent : AbstractEvent
    {
        public Cue ChangedCue;

        public CueChangedEvent(Cue changedCue)
        {
            this.ChangedCue = changedCue;
        }
    }
}
