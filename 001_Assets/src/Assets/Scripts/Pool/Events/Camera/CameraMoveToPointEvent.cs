/*
 * Event carrying one Vector3 position, copied from the constructor argument since Vector3 is a
 * struct.
 */
using UnityEngine;


namespace Assets.Scripts.Pool.Events.Camera
{
    public class CameraMoveToPointEvent : AbstractEvent
    {
        public Vector3 pos;

        public CameraMoveToPointEvent(Vector3 pos)
        {
            this.pos = pos;
        }
    }
}
