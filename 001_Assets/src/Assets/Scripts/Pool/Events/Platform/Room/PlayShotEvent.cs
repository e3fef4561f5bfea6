/*
 * Event carrying the physics ShotData for a shot that is to be played.
 */
using Drarorel.Physics.Framework;

namespace Assets.Scripts.Pool.Events.Platform.Room
{
    public class PlayShotEvent : AbstractEvent
    {
        public ShotData ShotData;

        public PlayShotEvent(ShotData shotData)
        {
            ShotData = shotData;
        }
    }
}
