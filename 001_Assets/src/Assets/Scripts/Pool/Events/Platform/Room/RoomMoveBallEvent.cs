/*
 * Plain class holding x and z floats for moving a ball. Unlike its neighbours, it has no event
 * base class.
 */
namespace Assets.Scripts.Pool.Events.Platform.Room
{
    public class RoomMoveBallEvent
    {
        public float x;
        public float z;

        public RoomMoveBallEvent(float x, float z)
        {
            this.x = x;
            this.z = z;
        }
    }
}
