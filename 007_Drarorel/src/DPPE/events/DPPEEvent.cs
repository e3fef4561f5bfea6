/*
 * A mutable data record for one physics event that satisfies IEvent. It holds the event type, a
 * sphere's id, that sphere's velocity before and after a collision, the other participant's id and
 * the collision itself, each behind a plain get/set property.
 */
using Drarorel.DPPE.collisions;
using Drarorel.DPPE.math;
using GPhysics.Abs.Collisions;
using GPhysics.Abs.Events;

namespace Drarorel.DPPE.events
{
    public class DPPEEvent : IEvent
    {
        private EventType eventType;
        private int sphereId;
        private Vector2Int sphereVelocity;
        private Vector2Int sphereVelocityAfterCollision;
        private int otherId;

        private DPPECollision collision;

        public EventType EventType
        {
            get { return eventType; }
            set { eventType = value; }
        }

        public int SphereID
        {
            get { return sphereId; }
            set { sphereId = value; }
        }

        public Vector2Int SphereVelocity
        {
            get { return sphereVelocity; }
            set { sphereVelocity = value; }
        }

        public Vector2Int SphereVelocityAfterCollision
        {
            get { return sphereVelocityAfterCollision; }
            set { sphereVelocityAfterCollision = value; }
        }

        public int OtherID
        {
            get { return otherId; }
            set { otherId = value; }
        }

        public ICollision Collision
        {
            get { return collision; }
            // The `as` cast stores null when the assigned collision is not a DPPECollision, so the
            // getter then returns null instead of the value that was assigned.
            set { collision = value as DPPECollision; }
        }
    }
}
