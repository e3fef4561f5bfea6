/*
 * Plain mutable record of one contact between two actors, filled by CollisionChecker and read by
 * CollisionSolver. It compares by Time, so a list of candidate contacts sorts earliest first.
 * Reset clears every field, so one instance can be filled again.
 */
using System;
using Drarorel.DPPE.math;
using Drarorel.DPPE.scene;
using GPhysics.Abs.Collisions;

namespace Drarorel.DPPE.collisions
{
	public class DPPECollision : IComparable, ICollision
	{
		public DPPEActor Actor1
		{
			get
			{
				return this.actor1;
			}
			set
			{
				this.actor1 = value;
			}
		}

		public DPPEActor Actor2
		{
			get
			{
				return this.actor2;
			}
			set
			{
				this.actor2 = value;
			}
		}

		public Vector2Int Normal
		{
			get
			{
				return this.normal;
			}
			set
			{
				this.normal = value;
			}
		}

		public Vector2Int ContactPoint
		{
			get
			{
				return this.contactPoint;
			}
			set
			{
				this.contactPoint = value;
			}
		}

		public Vector2Int Actor1ContactPosition
		{
			get
			{
				return this.actor1ContactPosition;
			}
			set
			{
				this.actor1ContactPosition = value;
			}
		}

		public Vector2Int Actor2ContactPosition
		{
			get
			{
				return this.actor2ContactPosition;
			}
			set
			{
				this.actor2ContactPosition = value;
			}
		}

		public int Time
		{
			get
			{
				return this.time;
			}
			set
			{
				this.time = value;
			}
		}

		public bool IsStatic
		{
			get
			{
				return this.isStatic;
			}
			set
			{
				this.isStatic = value;
			}
		}

		public int CompareTo(object obj)
		{
			// Orders by ascending time: a negative result puts this contact first. obj must be a
			// DPPECollision, or the cast throws InvalidCastException.
			return this.time - ((DPPECollision)obj).time;
		}

		internal void Reset()
		{
			this.actor1 = null;
			this.actor2 = null;
			this.normal = Vector2Int.Zero;
			this.contactPoint = Vector2Int.Zero;
			this.time = 0;
			this.actor1ContactPosition = Vector2Int.Zero;
			this.actor2ContactPosition = Vector2Int.Zero;
			this.isStatic = false;
		}

		private DPPEActor actor1;

		private DPPEActor actor2;

		private Vector2Int normal;

		private Vector2Int contactPoint;

		private int time;

		/// <summary>
		/// Set for a single moving actor against a wall; CollisionSolver.ResolveCollision chooses
		/// its resolver from this flag.
		/// </summary>
		private bool isStatic = false;

		private Vector2Int actor1ContactPosition;

		private Vector2Int actor2ContactPosition;
	}
}
