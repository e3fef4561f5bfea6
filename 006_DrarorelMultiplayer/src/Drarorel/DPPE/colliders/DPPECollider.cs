namespace Drarorel.DPPE.colliders
{
    public class DPPECollider
    {
        public ColliderType type;

        public DPPECollider(ColliderType type)
        {
            this.type = type;
        }

        /// <summary>
        /// Copies only type, returning a base collider; subclasses must override to keep theirs.
        /// </summary>
        public virtual DPPECollider Clone()
        {
            return new DPPECollider(this.type);
        }
    }
}
