using System.Collections.Generic;
using Drarorel.DPPE.colliders;
using Drarorel.DPPE.collisions;
using Drarorel.DPPE.collisions.solvers;
using Drarorel.DPPE.events;
using Drarorel.DPPE.math;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Physics.Framework;
using Drarorel.Physics.Framework.Impl;
using GPhysics.Abs.Actors;
using GPhysics.Abs.Scene;

namespace Drarorel.DPPE.scene
{
	/// <summary>
	/// A table with its balls (actors 0..Actors-1, ID = index), pocket triggers (ID = pocket index)
	/// and cushion walls (in the world's static order, each with its cushion group ID).
	///
	/// A step moves every ball by Velocity / framesPerSecond. Contacts inside the step are found
	/// with CollisionChecker and handled in time order (time of impact): all balls are moved to the
	/// earliest contact, CollisionSolver resolves it, and the rest of the step is searched again.
	/// Then friction acts (settings in DPPE.PHYSICS): a sliding ball loses speed to sliding friction
	/// while its slip against the spin shrinks, until it rolls; a rolling ball loses speed to
	/// rolling friction; side spin decays with spinning friction; speed and spin are damped each
	/// step. A friction of f decelerates by f / 1000 * G units/s².
	/// </summary>
	public class DPPEScene : IScene
	{
		/// <summary>
		/// Bounds the contacts handled in one step, so a ball wedged between others cannot stall it.
		/// </summary>
		private const int MAX_CONTACTS_PER_STEP = 256;

		private const long MILLIDEGREES_PER_RADIAN = 57296;

		public DPPEScene(int actors, int triggers, int statics)
		{
			this.actors = new List<DPPEActor>(actors);
			this.triggers = new List<DPPEActor>(triggers);
			this.statics = new List<DPPEActor>(statics);
		}

		public int ID
		{
			get { return this.id; }
			internal set { this.id = value; }
		}

		/// <summary>
		/// Number of balls.
		/// </summary>
		public int Actors
		{
			get { return this.actors.Count; }
		}

		/// <summary>
		/// The scene registered under the negated ID, used for previews.
		/// </summary>
		internal DPPEScene SimulationClone
		{
			get { return this.simulationClone; }
			set { this.simulationClone = value; }
		}

		internal DPPEActor CreateActor(DPPECircleCollider collider)
		{
			DPPEActor actor = new DPPEActor(this.actors.Count, collider);
			actor.Mass = 1;
			actor.InverseMass = 1;
			this.actors.Add(actor);
			return actor;
		}

		internal DPPEActor CreateTrigger(DPPECircleCollider collider)
		{
			DPPEActor trigger = new DPPEActor(this.triggers.Count, collider);
			trigger.isTrigger = true;
			this.triggers.Add(trigger);
			return trigger;
		}

		internal DPPEActor CreateStaticActor(int groupID, DPPELineCollider collider)
		{
			DPPEActor wall = new DPPEActor(this.statics.Count, collider);
			wall.GroupID = groupID;
			this.statics.Add(wall);
			return wall;
		}

		/// <summary>
		/// The ball with this ID, or null.
		/// </summary>
		public IActor FindActor(int id)
		{
			for (int i = 0; i < this.actors.Count; i++)
			{
				if (this.actors[i].ID == id)
				{
					return this.actors[i];
				}
			}
			return null;
		}

		public IActor GetActor(int index)
		{
			return this.actors[index];
		}

		public DPPEActor GetStaticActor(int index)
		{
			return this.statics[index];
		}

		/// <summary>
		/// The contacts of the step run last, in the order they were resolved.
		/// </summary>
		public List<DPPEEvent> GetLastEvents()
		{
			return this.lastEvents;
		}

		/// <summary>
		/// Runs one step of 1/framesPerSecond seconds. noContactsAhead (a preview found nothing in
		/// the ball's way) leaves out the ball and cushion contacts, pockets are still checked;
		/// isPreview leaves the balls' rotation alone.
		/// </summary>
		public void Step(int framesPerSecond, bool noContactsAhead, bool isPreview)
		{
			this.lastEvents.Clear();
			this.lastFramesPerSecond = framesPerSecond;

			for (int i = 0; i < this.actors.Count; i++)
			{
				DPPEActor ball = this.actors[i];
				ball.LastPosition = ball.Position;
				if (!ball.IsActive)
				{
					ball.Velocity = Vector2Int.Zero;
					ball.AngularVelocity = Vector3Int.Zero;
					ball.State = State.Stationary;
				}
			}

			MoveWithContacts(framesPerSecond, noContactsAhead);

			for (int i = 0; i < this.actors.Count; i++)
			{
				DPPEActor ball = this.actors[i];
				if (!ball.IsActive)
				{
					continue;
				}
				if (!isPreview)
				{
					Rotate(ball, framesPerSecond);
				}
				ApplyFriction(ball, framesPerSecond);
			}
		}

		/// <summary>
		/// Adds this step's frames to data: a frame for every ball that moved, and the first frame of
		/// every ball. A ball that starts moving again first repeats its resting frame at the previous
		/// step's time, so a playback holds it still while it slept. Sets areSleeping when no ball
		/// moves any more.
		/// </summary>
		public void OnPostStep(SimulationComponentData data, int ms)
		{
			if (this.recordedData != data)
			{
				this.recordedData = data;
				this.resting = new bool[this.actors.Count];
			}

			bool anyMoving = false;
			for (int i = 0; i < this.actors.Count; i++)
			{
				DPPEActor ball = this.actors[i];
				List<SimulationData> frames = data.simDatas[i];
				bool moving = ball.IsActive && !ball.isSleeping;
				bool moved = moving || ball.Position != ball.LastPosition;

				if (moved || frames.Count == 0)
				{
					if (this.resting[i] && frames.Count != 0)
					{
						SimulationData last = frames[frames.Count - 1];
						int previousMs = ms - 1000 / this.lastFramesPerSecond;
						if (previousMs > last.Ticks)
						{
							frames.Add(new SimulationData { Ticks = previousMs, Transform = last.Transform });
							data.frameCounts[i]++;
							data.totalFrames++;
						}
					}

					frames.Add(new SimulationData { Ticks = ms, Transform = GetTransform(ball) });
					data.frameCounts[i]++;
					data.totalFrames++;
				}

				this.resting[i] = !moving;
				anyMoving |= moving;
			}

			data.areSleeping = !anyMoving;
		}

		/// <summary>
		/// Sweeps the actor's circle from start along dir (length 1000) over dir * distance units and
		/// returns what it would touch, earliest first: the other active balls, taken as standing
		/// still, and the cushion walls when includeStatic is set. Time is the fraction of the sweep
		/// in 0..1000. The actor itself stays where it is.
		/// </summary>
		public List<DPPECollision> GetRaycastCollisions(int actorId, Vector2Int start, Vector2Int dir, int distance, bool includeStatic)
		{
			List<DPPECollision> collisions = new List<DPPECollision>();
			DPPEActor actor = FindActor(actorId) as DPPEActor;
			if (actor == null)
			{
				return collisions;
			}

			Vector2Int position = actor.Position;
			actor.Position = start;
			Vector2Int displacement = dir * distance;

			for (int i = 0; i < this.actors.Count; i++)
			{
				DPPEActor other = this.actors[i];
				if (other == actor || !other.IsActive)
				{
					continue;
				}
				DPPECollision collision = CollisionChecker.GetDynamicCollision(actor, other, displacement);
				if (collision != null)
				{
					collisions.Add(collision);
				}
			}

			if (includeStatic)
			{
				for (int i = 0; i < this.statics.Count; i++)
				{
					DPPECollision collision = CollisionChecker.GetStaticCollision(actor, this.statics[i], displacement);
					if (collision != null)
					{
						collisions.Add(collision);
					}
				}
			}

			actor.Position = position;
			collisions.Sort();
			return collisions;
		}

		/// <summary>
		/// Copies the balls' state of the live scene into this clone and returns the clone.
		/// </summary>
		public IScene UpdateSimulationClone(IScene scene)
		{
			DPPEScene live = scene as DPPEScene;
			for (int i = 0; i < this.actors.Count; i++)
			{
				this.actors[i].CopyStateFrom(live.actors[i]);
			}
			this.lastEvents.Clear();
			return this;
		}

		private void MoveWithContacts(int framesPerSecond, bool noContactsAhead)
		{
			// Thousandths of the step still to run.
			int remaining = 1000;
			int contacts = 0;
			Vector2Int[] displacements = new Vector2Int[this.actors.Count];
			List<DPPECollision> rejected = new List<DPPECollision>();

			while (remaining > 0)
			{
				for (int i = 0; i < this.actors.Count; i++)
				{
					DPPEActor ball = this.actors[i];
					displacements[i] = ball.IsActive ? GetDisplacement(ball.Velocity, remaining, framesPerSecond) : Vector2Int.Zero;
				}

				DPPECollision earliest = contacts < MAX_CONTACTS_PER_STEP
					? FindEarliestContact(displacements, noContactsAhead, rejected)
					: null;

				int time = earliest == null ? 1000 : earliest.Time;
				for (int i = 0; i < this.actors.Count; i++)
				{
					this.actors[i].Position += displacements[i] * time / 1000;
				}
				remaining -= remaining * time / 1000;

				if (earliest == null)
				{
					break;
				}

				contacts++;
				Vector2Int velocity = earliest.Actor1.Velocity;
				if (earliest.Actor2.isTrigger)
				{
					earliest.Actor1.Position = earliest.Actor1ContactPosition;
				}

				if (CollisionSolver.ResolveCollision(earliest))
				{
					rejected.Clear();
					AddEvent(earliest, velocity);
				}
				else
				{
					rejected.Add(earliest);
				}
			}
		}

		/// <summary>
		/// The earliest contact over the given displacements; the first found wins a tie. Contacts the
		/// solver turned down since the last resolved one are left out.
		/// </summary>
		private DPPECollision FindEarliestContact(Vector2Int[] displacements, bool noContactsAhead, List<DPPECollision> rejected)
		{
			DPPECollision earliest = null;

			for (int i = 0; i < this.actors.Count; i++)
			{
				DPPEActor ball = this.actors[i];
				if (!ball.IsActive)
				{
					continue;
				}

				if (!noContactsAhead)
				{
					for (int j = i + 1; j < this.actors.Count; j++)
					{
						DPPEActor other = this.actors[j];
						if (!other.IsActive || displacements[i] == Vector2Int.Zero && displacements[j] == Vector2Int.Zero || IsRejected(rejected, ball, other))
						{
							continue;
						}
						// Checked in the frame of the other ball, then the contact positions are put
						// back on both balls' own paths.
						DPPECollision collision = CollisionChecker.GetDynamicCollision(ball, other, displacements[i] - displacements[j]);
						if (collision != null)
						{
							collision.Actor1ContactPosition = ball.Position + displacements[i] * collision.Time / 1000;
							collision.Actor2ContactPosition = other.Position + displacements[j] * collision.Time / 1000;
							collision.ContactPoint = (collision.Actor1ContactPosition + collision.Actor2ContactPosition) / 2;
							earliest = Earlier(earliest, collision);
						}
					}
				}

				if (displacements[i] == Vector2Int.Zero)
				{
					continue;
				}

				if (!noContactsAhead)
				{
					for (int j = 0; j < this.statics.Count; j++)
					{
						if (IsRejected(rejected, ball, this.statics[j]))
						{
							continue;
						}
						earliest = Earlier(earliest, CollisionChecker.GetStaticCollision(ball, this.statics[j], displacements[i]));
					}
				}

				for (int j = 0; j < this.triggers.Count; j++)
				{
					earliest = Earlier(earliest, CollisionChecker.GetDynamicCollision(ball, this.triggers[j], displacements[i]));
				}
			}

			return earliest;
		}

		private static DPPECollision Earlier(DPPECollision earliest, DPPECollision collision)
		{
			if (collision == null || earliest != null && earliest.Time <= collision.Time)
			{
				return earliest;
			}
			return collision;
		}

		private static bool IsRejected(List<DPPECollision> rejected, DPPEActor actor1, DPPEActor actor2)
		{
			for (int i = 0; i < rejected.Count; i++)
			{
				if (rejected[i].Actor1 == actor1 && rejected[i].Actor2 == actor2)
				{
					return true;
				}
			}
			return false;
		}

		private static Vector2Int GetDisplacement(Vector2Int velocity, int remaining, int framesPerSecond)
		{
			long divider = 1000L * framesPerSecond;
			return new Vector2Int((int)(velocity.X * (long)remaining / divider), (int)(velocity.Y * (long)remaining / divider));
		}

		/// <summary>
		/// Records a resolved contact. OtherID is the other ball's ID, the cushion's group ID or the
		/// pocket index.
		/// </summary>
		private void AddEvent(DPPECollision collision, Vector2Int velocityBefore)
		{
			DPPEEvent evt = new DPPEEvent();
			if (collision.Actor2.isTrigger)
			{
				evt.EventType = EventType.SphereTrigger;
				evt.OtherID = collision.Actor2.ID;
			}
			else if (collision.IsStatic)
			{
				evt.EventType = EventType.SphereStatic;
				evt.OtherID = collision.Actor2.GroupID;
			}
			else
			{
				evt.EventType = EventType.SphereSphere;
				evt.OtherID = collision.Actor2.ID;
			}
			evt.SphereID = collision.Actor1.ID;
			evt.SphereVelocity = velocityBefore;
			evt.SphereVelocityAfterCollision = collision.Actor1.Velocity;
			evt.Collision = collision;
			this.lastEvents.Add(evt);
		}

		/// <summary>
		/// Friction and damping over one step, and the change of State that follows from them.
		/// </summary>
		private static void ApplyFriction(DPPEActor ball, int framesPerSecond)
		{
			IPhysicsSettings settings = DPPE.PHYSICS;
			int radius = GetRadius(ball);
			long g = settings.G;
			int slidingLoss = (int)(settings.SlidingFriction * g / 1000 / framesPerSecond);
			int rollingLoss = (int)(settings.RollingFriction * g / 1000 / framesPerSecond);
			int spinningLoss = (int)(settings.SpinningFriction * g / radius / framesPerSecond);

			Vector2Int velocity = ball.Velocity;
			Vector3Int spin = ball.AngularVelocity;
			// The speed at which the ball's bottom is carried back by the spin: the ball rolls
			// without slipping when it equals the velocity.
			Vector2Int rolling = new Vector2Int(-spin.Z * radius / 1000, spin.X * radius / 1000);

			if (ball.State != State.Rolling)
			{
				ball.State = State.Sliding;
				Vector2Int slip = velocity - rolling;
				int slipLength = slip.Length;
				// Friction against the slip takes slidingLoss off the speed and adds 5/2 of it to
				// the rolling speed, so the slip shrinks by 7/2 slidingLoss per step, until the ball
				// rolls.
				if (slipLength * 2 <= slidingLoss * 7)
				{
					velocity = velocity - slip * 2 / 7;
					ball.State = State.Rolling;
				}
				else
				{
					Vector2Int direction = slip.Normalize();
					velocity = velocity - direction * slidingLoss / 1000;
					rolling = rolling + direction * (slidingLoss * 5 / 2) / 1000;
				}
			}

			if (ball.State == State.Rolling)
			{
				int speed = velocity.Length;
				velocity = speed <= rollingLoss ? Vector2Int.Zero : velocity - velocity * rollingLoss / speed;
			}

			velocity = velocity * settings.LinearDamping / 1000;
			rolling = ball.State == State.Rolling ? velocity : rolling * settings.AngularDamping / 1000;

			int sideSpin = spin.Y * settings.AngularDamping / 1000;
			sideSpin = sideSpin > spinningLoss ? sideSpin - spinningLoss : sideSpin < -spinningLoss ? sideSpin + spinningLoss : 0;

			if (velocity.Length <= rollingLoss && rolling.Length <= slidingLoss)
			{
				velocity = Vector2Int.Zero;
				rolling = Vector2Int.Zero;
				ball.State = sideSpin != 0 ? State.Spinning : State.Stationary;
			}

			ball.Velocity = velocity;
			ball.AngularVelocity = new Vector3Int(rolling.Y * 1000 / radius, sideSpin, -rolling.X * 1000 / radius);
		}

		/// <summary>
		/// Turns the ball by its spin (milliradians per second) over one step.
		/// </summary>
		private static void Rotate(DPPEActor ball, int framesPerSecond)
		{
			Vector3Int axis = ball.AngularVelocity;
			int spin = axis.Length;
			if (spin == 0)
			{
				return;
			}
			axis.Normalize();
			int angle = (int)(spin * MILLIDEGREES_PER_RADIAN / 1000 / framesPerSecond);
			DPPEQuaternionInt rotation = DPPEQuaternionInt.AngleAxis(angle, axis);
			rotation.Multiply(ball.Rotation);
			rotation.Normalize();
			ball.Rotation = rotation;
		}

		private static int GetRadius(DPPEActor ball)
		{
			DPPECircleCollider collider = ball.Collider as DPPECircleCollider;
			return collider != null && collider.Radius > 0 ? collider.Radius : 1;
		}

		private static Transformation2D GetTransform(DPPEActor ball)
		{
			DPPEQuaternionInt r = ball.Rotation;
			return new Transformation2D(ball.Position.ToVector2i(), new Quaternion(r.x, r.y, r.z, r.w));
		}

		private int id;

		private readonly List<DPPEActor> actors;

		private readonly List<DPPEActor> triggers;

		private readonly List<DPPEActor> statics;

		private readonly EventCollector lastEvents = new EventCollector();

		private DPPEScene simulationClone;

		private int lastFramesPerSecond = 50;

		private SimulationComponentData recordedData;

		private bool[] resting;
	}
}
