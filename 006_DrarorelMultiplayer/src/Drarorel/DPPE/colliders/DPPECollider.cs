/*
 * Holds a collider type for the ICollider interface and returns it through Type.
 */
using GPhysics.Abs.Colliders;

namespace Drarorel.DPPE.colliders
{
    public class DPPECollider : ICollider
    {
        public ColliderType type;

        public DPPECollider(ColliderType type)
        {
            this.type = type;
        }

        public ColliderType Type
        {
            get { return this.type; }
        }

        /// <summary>
        /// Copies only the type into a plain DPPECollider, so a subclass keeps its own class and
        /// fields only by overriding.
        /// </summary>
        public virtual ICollider Clone()
        {
            return new DPPECollider(this.type);
        }
    }
}
