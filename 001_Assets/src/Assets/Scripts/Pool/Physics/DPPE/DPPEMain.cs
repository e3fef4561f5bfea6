/*
 * Implements IPhysics on top of the DPPE engine. SceneAdd builds a scene of circular balls,
 * circular triggers and line-shaped static bodies and returns its ID, and every other call uses
 * that ID to find the scene. Shoot turns a shot's direction and spin into the cue sphere's linear
 * and angular velocity. Run steps the scene until no actor is awake and active, or until a frame
 * cap is reached, and records per-actor transform samples and tick-stamped events.
 * SimulateBallMotionToFirstCollision replays a shot on a copy of the scene to preview the ball
 * path up to its first solid contact.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Drarorel.DPPE;
using Drarorel.DPPE.scene;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Maths;
using Drarorel.Diagnostics;
using Drarorel.DPPE.math;
using Drarorel.Multiplayer;
using Drarorel.DPPE.colliders;
using Drarorel.DPPE.events;

namespace Assets.Scripts.Pool.Physics.DPPE
{
	public class DPPEMain : Assets.Scripts.Pool.Physics.IPhysics
	{
		const bool useLog = false;

		const int ballRadius = 2500 / 10; // Actual size is 2500

		/// <summary>
		/// Ticks per second of simulated time: Run stamps a step as frameIndex * 1000 /
		/// framesPerSecond, so frameIndex equal to framesPerSecond gives 1000; Shoot also divides
		/// spin by it.
		/// </summary>
		const int WORLD_SCALE = 1000;

		/// <summary>
		/// Run stops once frameIndex exceeds this value, so it takes at most 751 steps even if
		/// balls are still moving.
		/// </summary>
		const int MAX_FRAMES = 750;

		/// <summary>
		/// Static, so all instances share one engine; each constructor call replaces it, and
		/// Destroy clears it for every instance.
		/// </summary>
		static Drarorel.DPPE.DPPE engine;

		public DPPEMain()
		{
			engine = new Drarorel.DPPE.DPPE();
		}

		public void Destroy()
		{
			engine = null;
		}

		public int WorldScale()
		{
			return WORLD_SCALE;
		}

		public int SceneAdd(int sphereCount, Transformation2D[] sphereTransforms, int staticDataCount, StaticBody[] staticData, int triggerDataCount, TriggerBody[] triggerData)
		{
			int sceneId = engine.AddScene();
			DPPEScene scene = engine.GetScene(sceneId);
			// -1 tells the caller that the engine did not return the new scene.
			if (scene == null) return -1;

			// Spheres are created before triggers and statics, and all get the fixed collider
			// radius; the other methods look spheres up by index in scene.actors.
			for (int i = 0; i < sphereCount; i++)
			{
				DPPEActor ball = scene.CreateActor();

				ball.position = new Vector2Int(sphereTransforms[i].Position.X, sphereTransforms[i].Position.Y);
				// Quaternion components are stored as integers scaled by 1000 and truncated, so
				// 0.7071 becomes 707.
				ball.rotation = new DPPEQuaternionInt((int)(sphereTransforms[i].Rotation.W * 1000), (int)(sphereTransforms[i].Rotation.X * 1000), (int)(sphereTransforms[i].Rotation.Y * 1000), (int)(sphereTransforms[i].Rotation.Z * 1000));

				ball.collider = new DPPECircleCollider(ballRadius);
			}

			for (int i = 0; i < triggerDataCount; ++i)
			{
				DPPEActor trigger = scene.CreateTrigger();

				trigger.position = new Vector2Int(triggerData[i].position.X, triggerData[i].position.Y);
				trigger.collider = new DPPECircleCollider(triggerData[i].radius);
				trigger.isTrigger = true;
			}

			for (int i = 0; i < staticDataCount; ++i)
			{
				// Each static body becomes a line segment tagged with its group ID.
				DPPEActor staticActor = scene.CreateStaticActor(staticData[i].groupID);
				staticActor.collider = new DPPELineCollider(new Vector2Int(staticData[i].startPoint.X, staticData[i].startPoint.Y), new Vector2Int(staticData[i].endPoint.X, staticData[i].endPoint.Y));
			}

			return sceneId;
		}

		public void SceneRemove(int sceneId)
		{
			engine.RemoveScene(sceneId);
		}

		public Vector2i GetSpherePosition(int sceneId, int sphereId)
		{
			// Converts the engine's Vector2Int to the multiplayer Vector2i type.
			Vector2Int pos = engine.GetScene(sceneId).actors[sphereId].position;
			return new Vector2i(pos.X, pos.Y);
		}

		public void SetSphereParameters(int sceneId, int sphereId, Transformation2D transform, bool simulationEnabled)
		{
			var scene = engine.GetScene(sceneId);

			if (scene == null) return;

			var sphere = scene.actors[sphereId];

			if (sphere != null)
			{
				// Only the position of the transform is applied; an inactive sphere gets just its
				// first and final samples in Run.
				sphere.position = new Vector2Int(transform.Position.X, transform.Position.Y);
				sphere.isActive = simulationEnabled;
			}
		}

		public void Shoot(int sceneId, int sphereId, ShotStartData shotData)
		{
			var scene = engine.GetScene(sceneId);
			if (scene == null)
				return;

			Shoot(scene, sphereId, shotData);
		}

		/// <summary>
		/// Takes the scene directly, so SimulateBallMotionToFirstCollision can shoot a cloned scene
		/// without touching the live one.
		/// </summary>
		public void Shoot(DPPEScene scene, int sphereId, ShotStartData shotData)
		{
			var sphere = scene.actors[sphereId];

			if (sphere != null)
			{
				// Integer math, multiply before divide: a direction X of 10 gives 80 / 2 = 40, and
				// -3 gives -24 / 2 = -12.
				sphere.Velocity = new Vector2Int(shotData.Direction.X * 8 / 2, shotData.Direction.Y * 8 / 2);

				Vector3Int velVec = new Vector3Int(sphere.Velocity.X, 0, sphere.Velocity.Y);
				// Crossing the up axis with the velocity gives a horizontal vector perpendicular
				// to the shot, which carries the sideways spin.
				Vector3Int perpVec = Vector3Int.Cross(new Vector3Int(0, 1, 0), velVec);

				velVec.Normalize();
				perpVec.Normalize();
				// SpinX scales the part along the shot and SpinY the sideways part; each is
				// divided by WorldScale before the factor of 200 below.
				velVec = velVec * shotData.SpinX / WorldScale();
				perpVec = perpVec * shotData.SpinY / WorldScale();

				perpVec *= 200;
				velVec *= 200;

				sphere.AngularVelocity = velVec + perpVec;

				sphere.lastGroupID = 0;
				sphere.isActive = true;
				sphere.state = State.Spinning;
			}
		}

		/// <summary>
		/// Event IDs and the event type are narrowed to a byte, so values above 255 wrap around;
		/// Ticks stays unset here, and Run fills it in.
		/// </summary>
		static List<EventData> TransformEvents(List<DPPEEvent> events)
		{
			List<EventData> eventData = new List<EventData>();

			for (int i = 0; i < events.Count; ++i)
			{
				EventData data = new EventData();

				data.EventType = (ShotEventType)(byte)(int)events[i].eventType;
				data.PairId = (byte)events[i].otherId;
				data.BallId = (byte)events[i].sphereId;
				data.Velocity = new Vector2i(events[i].sphereVelocity.X, events[i].sphereVelocity.Y);

				eventData.Add(data);
			}

			return eventData;
		}

		/// <summary>
		/// Writes one line per actor, with position, velocity and the sleeping and active flags, as
		/// a single warning.
		/// </summary>
		static void LogState(DPPEScene scene, string header)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(header);

			for (int i = 0; i < scene.actors.Count; ++i)
			{
				sb.Append("pos(" + scene.actors[i].position.X + ", " + scene.actors[i].position.Y + ") vel(" + scene.actors[i].Velocity.X + ", " + scene.actors[i].Velocity.Y + ") sleeping(" + scene.actors[i].isSleeping + ") active(" + scene.actors[i].isActive + ")\n");
			}

			Logger.WriteWarning("Physics", sb.ToString());
		}

		/// <summary>
		/// Previews a shot without changing the live scene. A copy of the scene is shot and stepped
		/// until the ball sleeps, touches a non-trigger body, or passes 700 steps. A missing scene
		/// returns an empty result, and a missing ball returns no positions.
		/// </summary>
		public DPPEBallMotionData SimulateBallMotionToFirstCollision(int sceneId, int framesPerSecond, int sphereId, ShotStartData shotData)
		{
			DPPEBallMotionData result = new DPPEBallMotionData();

			DPPEScene scene = engine.GetScene(sceneId);

			if(scene == null)
			{
				return result;
			}

			// Cloning keeps the live scene untouched; SaveState and RestoreState also put the copy
			// back into its pre-shot state.
			scene = scene.Clone();

			DPPEActor ball = scene.actors[sphereId];

			if (ball != null)
			{
				scene.SaveState();

				int frameCount = 0;
				int maxFrames = 700;

				Shoot(scene, sphereId, shotData);

				// The start position goes first, so positions holds one more entry than the number
				// of steps taken.
				result.positions.Add(ball.position);

				bool ballHit = false;

				while (!ball.isSleeping && !ballHit)
				{
					scene.Step(framesPerSecond, true);

					result.positions.Add(ball.position);

					List<DPPEEvent> events = scene.GetLastEvents();

					for (int i = 0; i < events.Count; ++i)
					{
						// An event counts when the ball is either participant and the collider on
						// the ball's side is not a trigger, so trigger overlaps do not end the
						// preview.
						if ((events[i].sphereId == ball.ID && !events[i].collision.actor1.isTrigger) || (events[i].otherId == ball.ID && !events[i].collision.actor2.isTrigger))
						{
							if (result.collisionEvent != null)
							{
								// Within the step that produced a hit, keeps the event with the
								// earliest collision time.
								if (events[i].collision.time < result.collisionEvent.collision.time)
								{
									result.collisionEvent = events[i];
								}
							}
							else
							{
								result.collisionEvent = events[i];
							}

							ballHit = true;
						}
					}

					frameCount++;
					// Because the test is frameCount > maxFrames, up to 701 steps run before the
					// preview gives up.
					if (frameCount > maxFrames)
						break;
				}

				scene.RestoreState();
			}

			return result;
		}

		/// <summary>
		/// Steps until no actor is awake and active, then returns every sample flattened actor by
		/// actor, with frameCounts[i] giving how many belong to actor i, and all events in step
		/// order. All outputs stay null if the scene is missing.
		/// </summary>
		public void Run(int sceneId, int framesPerSecond, out int[] frameCounts, out SimulationData[] simData, out EventData[] eventData)
		{
			frameCounts = null;
			simData = null;
			eventData = null;

			DPPEScene scene = engine.GetScene(sceneId);

			if(scene == null)
			{
				return;
			}


			bool simulationStopped = false;

			int actorCount = scene.actors.Count;

			frameCounts = new int[actorCount];
			int globalFrameCount = 0;
			int frameCount;
			int frameIndex = 0;

			bool[] sleeping = new bool[actorCount];

			List<SimulationData>[] simDataPerActor = new List<SimulationData>[actorCount];

			List<EventData> events = new List<EventData>();

			// frameCount is reused throughout as a plain loop index, here running over actors.
			for (frameCount = 0; frameCount < simDataPerActor.Length; ++frameCount)
			{
				simDataPerActor[frameCount] = new List<SimulationData>();
			}

			while (!simulationStopped)
			{
				scene.Step(framesPerSecond, true);

				simulationStopped = true;

				List<EventData> rawEvents = TransformEvents(scene.GetLastEvents());

				for (frameCount = 0; frameCount < rawEvents.Count; ++frameCount)
				{
					EventData data = rawEvents[frameCount];
					// Each event gets the tick of its step: at 60 frames per second, frameIndex 30
					// gives 30 * 1000 / 60 = 500.
					data.Ticks = frameIndex * WORLD_SCALE / framesPerSecond;
					events.Add(data);
				}

				for (frameCount = 0; frameCount < actorCount; ++frameCount)
				{
					DPPEActor actor = scene.actors[frameCount];

					// && binds tighter than ||, so an actor is recorded when it is awake and
					// active, or when it has no sample yet; every actor is therefore recorded on
					// the first step.
					if (!actor.isSleeping && actor.isActive || simDataPerActor[frameCount].Count == 0)
					{
						// An actor that wakes after resting gets its last sample repeated at the
						// current tick, so its trajectory keeps the resting position up to this
						// tick.
						if(sleeping[frameCount] && simDataPerActor[frameCount].Count != 0)
						{
							SimulationData simData_u = simDataPerActor[frameCount][simDataPerActor[frameCount].Count - 1];
							simData_u.Ticks = frameIndex * WORLD_SCALE / framesPerSecond;
							simDataPerActor[frameCount].Add(simData_u);

							frameCounts[frameCount]++;
							globalFrameCount++;
						}

						// Recording any actor keeps the loop running for another step.
						simulationStopped = false;
						sleeping[frameCount] = false;

						frameCounts[frameCount]++;
						globalFrameCount++;

						SimulationData simData = new SimulationData();

						simData.Ticks = frameIndex * WORLD_SCALE / framesPerSecond;
						simData.Transform = new Transformation2D(new Vector2i(actor.position.X, actor.position.Y), new Drarorel.Multiplayer.Maths.Quaternion((float)actor.rotation.x, (float)actor.rotation.y, (float)actor.rotation.z, (float)actor.rotation.w));

						simDataPerActor[frameCount].Add(simData);
					}
					else
					{
						// Marks the actor as resting, so a later wake-up triggers the repeated
						// sample above.
						sleeping[frameCount] = true;
					}
				}

				frameIndex++;
				if (frameIndex > MAX_FRAMES)
					break;
			}

			int pos = 0;
			// Appends one final sample per actor with its end position, stamped with that actor's
			// last recorded tick; the list is never empty here because the first step recorded
			// every actor.
			for (frameCount = 0; frameCount < actorCount; ++frameCount)
			{
				DPPEActor actor = scene.actors[frameCount];

				SimulationData simData_u = new SimulationData();

				simData_u.Ticks = simDataPerActor[frameCount][simDataPerActor[frameCount].Count - 1].Ticks;
				simData_u.Transform = new Transformation2D(new Vector2i(actor.position.X, actor.position.Y), new Drarorel.Multiplayer.Maths.Quaternion((float)actor.rotation.x, (float)actor.rotation.y, (float)actor.rotation.z, (float)actor.rotation.w));

				simDataPerActor[frameCount].Add(simData_u);

				frameCounts[frameCount]++;
				globalFrameCount++;

				pos += actor.position.X;
				pos += actor.position.Y;
			}

			// globalFrameCount equals the sum of frameCounts, so the flat array is filled exactly.
			simData = new SimulationData[globalFrameCount];
			int index = 0;
			for (frameCount = 0; frameCount < simDataPerActor.Length; ++frameCount)
			{
				for (int j = 0; j < simDataPerActor[frameCount].Count; ++j)
				{
					simData[index] = simDataPerActor[frameCount][j];
					index++;
				}
			}

			eventData = events.ToArray();
			StringBuilder sb = new StringBuilder();

			for (frameCount = 0; frameCount < engine.GetScene(sceneId).actors.Count; ++frameCount)
			{
				sb.Append(frameCounts[frameCount].ToString());
				sb.Append(", ");
			}
		}

		public void SweepTest(int sceneId, Vector2i pos, Vector2i dir, int maxDist, out SweepHit sweepHit)
		{
			sweepHit = new SweepHit();
		}
	}

	/// <summary>
	/// Result of SimulateBallMotionToFirstCollision: the ball path, plus the earliest solid
	/// contact, which stays null if the ball stopped or hit the step limit first.
	/// </summary>
	public class DPPEBallMotionData
	{
		public DPPEEvent collisionEvent;
		public List<Vector2Int> positions;

		public DPPEBallMotionData()
		{
			positions = new List<Vector2Int>();
			collisionEvent = null;
		}
	}
}
