using Drarorel.DPPE.colliders;
using Drarorel.DPPE.math;
using GPhysics.Abs.Actors;

namespace Drarorel.DPPE.scene
{
	/// <summary>
	/// A body of a scene: a ball (circle collider, mass 1), a pocket trigger (circle collider,
	/// isTrigger) or a cushion wall (line collider with the cushion's group ID). Velocity is in
	/// units per second. AngularVelocity is the spin axis (x, up, y) scaled to milliradians per
	/// second; a ball rolls without slipping about the axis Cross(up, velocity).
	/// </summary>
	public class DPPEActor : IActor
	{
		public DPPEActor(int id, DPPECollider collider)
		{
			this.id = id;
			this.collider = collider;
			this.isActive = true;
			this.state = State.Stationary;
			this.rotation = new DPPEQuaternionInt();
		}

		public int ID
		{
			get { return this.id; }
		}

		public DPPECollider Collider
		{
			get { return this.collider; }
		}

		public Vector2Int Position
		{
			get { return this.position; }
			set { this.position = value; }
		}

		/// <summary>
		/// Position at the start of the last step.
		/// </summary>
		public Vector2Int LastPosition
		{
			get { return this.lastPosition; }
			set { this.lastPosition = value; }
		}

		public Vector2Int Velocity
		{
			get { return this.velocity; }
			set { this.velocity = value; }
		}

		public Vector2Int LastCollisionPoint
		{
			get { return this.lastCollisionPoint; }
			set { this.lastCollisionPoint = value; }
		}

		public Vector3Int AngularVelocity
		{
			get { return this.angularVelocity; }
			set { this.angularVelocity = value; }
		}

		public DPPEQuaternionInt Rotation
		{
			get { return this.rotation; }
			set { this.rotation = value; }
		}

		public bool IsActive
		{
			get { return this.isActive; }
			set { this.isActive = value; }
		}

		public bool isTrigger;

		/// <summary>
		/// A ball at rest with no spin left.
		/// </summary>
		public bool isSleeping
		{
			get { return this.state == State.Stationary; }
		}

		public int GroupID
		{
			get { return this.groupID; }
			set { this.groupID = value; }
		}

		/// <summary>
		/// The cushion group the ball last bounced off; 0 after a ball contact or a shot.
		/// </summary>
		public int LastGroupID
		{
			get { return this.lastGroupID; }
			set { this.lastGroupID = value; }
		}

		public int Mass
		{
			get { return this.mass; }
			set { this.mass = value; }
		}

		public int InverseMass
		{
			get { return this.inverseMass; }
			set { this.inverseMass = value; }
		}

		public State State
		{
			get { return this.state; }
			set { this.state = value; }
		}

		/// <summary>
		/// Where the actor will be after one frame: Position + Velocity / framesPerSecond.
		/// </summary>
		public Vector2Int GetUpdatedPosition(int framesPerSecond)
		{
			return this.position + this.velocity / framesPerSecond;
		}

		/// <summary>
		/// Copies the motion state of another actor (used to refresh a simulation clone).
		/// </summary>
		internal void CopyStateFrom(DPPEActor other)
		{
			this.position = other.position;
			this.lastPosition = other.lastPosition;
			this.velocity = other.velocity;
			this.lastCollisionPoint = other.lastCollisionPoint;
			this.angularVelocity = other.angularVelocity;
			this.rotation = new DPPEQuaternionInt(other.rotation.w, other.rotation.x, other.rotation.y, other.rotation.z);
			this.isActive = other.isActive;
			this.lastGroupID = other.lastGroupID;
			this.state = other.state;
		}

		private int id;

		private DPPECollider collider;

		private Vector2Int position;

		private Vector2Int lastPosition;

		private Vector2Int velocity;

		private Vector2Int lastCollisionPoint;

		private Vector3Int angularVelocity;

		private DPPEQuaternionInt rotation;

		private bool isActive;

		private int groupID;

		private int lastGroupID;

		private int mass;

		private int inverseMass;

		private State state;
	}
}
