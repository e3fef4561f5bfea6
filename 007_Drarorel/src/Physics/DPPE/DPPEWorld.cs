/*
 * Runs billiard-style shot simulations on DPPE scenes, with the cue actor always looked up as ID
 * 0. Shoot gives that actor a velocity and spin. A stepping loop then advances the scene, reading
 * each step's events through GetLastEvents, until motion stops, a collision ends the run, or the
 * step cap is passed. RunSimulation steps the stored scene and flattens every actor's frames and
 * events into one ShotData. RunSimulationToFirstCollision steps a clone until the cue actor's
 * first qualifying contact, and uses a raycast-guided loop when the shot has no spin.
 */
using System;
using System.Collections.Generic;
using Drarorel.DPPE.scene;
using Drarorel.DPPE.math;
using Drarorel.DPPE.collisions;
using Drarorel.DPPE.events;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Maths;
using Drarorel.Physics.Framework;
using Drarorel.Physics.Framework.World;
using Drarorel.Physics.Framework.Simulation;
using GPhysics.Abs.Scene;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Physics.Framework.Impl;
using ShotData = Drarorel.Physics.Framework.ShotData;

namespace Drarorel.Physics.DPPE
{
public class DPPEWorld : World
{
	/// <summary>
	/// Distance passed to the three precheck raycasts in the straight path, and the step ahead used
	/// to schedule the next precheck.
	/// </summary>
	const int COLLISION_PRECHECK_DISTANCE = 1;
	/// <summary>
	/// Side-ray angle, multiplied by 1000 before RotateByDegrees, so the side rays are turned by
	/// +3000 and -3000 in that method's units.
	/// </summary>
	const int COLLISION_PRECHECK_ANGLE_SPREAD = 3;

    const bool useLog = false;

    public DPPEWorld(IWorldSettings worldSettings, WorldObjectsManager manager, IPhysicsSettings physicsSettings) : base(worldSettings, manager, physicsSettings)
    {
    }

    static void LogState (DPPEScene scene, string header)
    {
    }

    /// <summary>
    /// Converts each engine event into EventData, narrowing the type, both IDs and nothing else to
    /// byte, and stamps every event with the same ticks value. A null or empty source adds nothing
    /// to evts.
    /// </summary>
    static void FillTransformedEvents(List<DPPEEvent> source, List<EventData> evts, int ticks)
    {
        if (source == null || source.Count == 0)
            return;

        for (var i = 0; i < source.Count; i++)
        {
            var ev = new EventData();
            //Create from source one (transform if neccesary)
            ev.EventType = (ShotEventType)(byte)source[i].EventType;
            ev.PairId = (byte)source[i].OtherID;
            ev.BallId = (byte)source[i].SphereID;
            ev.Velocity = new Vector2i(source[i].SphereVelocity.X,  source[i].SphereVelocity.Y);
            ev.Ticks = ticks;

            evts.Add(ev);
        }
    }

    /// <summary>
    /// The as-cast returns null when the stored scene is not a DPPEScene.
    /// </summary>
    public override IScene GetSceneByID(int sceneID)
    {
        return GetScene(sceneID) as DPPEScene;
    }

    /// <summary>
    /// Steps the scene returned by GetScene rather than a clone, so a shot here advances that
    /// scene's actors. lastCueBallPos is read from actor 0 after stepping ends.
    /// </summary>
    public override ISimulationData RunSimulation(int sceneID, int framesPerSecond, ShotStartData shotData = null)
    {
        var scene = GetScene(sceneID) as DPPEScene;

        if (shotData != null)
        {
            Shoot(scene, shotData);

        }

        int[] fCounts;
        SimulationData[] simData;
        EventData[] evntData; 

        RunSimulationInternal(scene, framesPerSecond, out fCounts, out simData, out evntData); 



        return new ShotData
        {
            simData = simData,
            eventData = evntData,
            frameCounts = fCounts,
            lastCueBallPos = ((DPPEActor)scene.FindActor(0)).Position.ToVector2i()
        };
    }

    public override IFirstCollisionSimulationData RunSimulationToFirstCollision(int sceneID, int framesPerSecond, ShotStartData shotData)
    {
        var scene = GetSceneSimulationClone(sceneID) as DPPEScene;

        if (scene == null)
            return null;

        // Only a shot with all three spin fields at zero takes the raycast-guided straight path.
        if (shotData.SpinX == 0 && shotData.SpinY == 0 && shotData.SpinPower == 0)
        {
            return RunStraightSimulationToFirstCollisionInternal(scene, framesPerSecond, shotData);
        }

        return RunSimulationToFirstCollisionInternal(scene, framesPerSecond, shotData);
    }

    /// <summary>
    /// Each actor gets its own frame list and frame count, filled by OnPostStep; events from all
    /// actors go into one shared list.
    /// </summary>
    SimulationComponentData RunSimulationInternal(DPPEScene scene, int framesPerSecond, out int[] frameCounts, out SimulationData[] simData, out EventData[] eventData)
    {
        var size = scene.Actors;

        var simComponentData = new SimulationComponentData(size);

        var lastStepDuration = 0;
        var sceneStep = 0;

        while (!simComponentData.areSleeping)
        {
            // Millisecond time at the start of this step, for example step 10 at 50 fps gives 10 *
            // 1000 / 50 = 200.
            lastStepDuration = sceneStep * 1000 / framesPerSecond;

            scene.Step(framesPerSecond, false, false);

            scene.OnPostStep(simComponentData, lastStepDuration);

            FillTransformedEvents(scene.GetLastEvents(), simComponentData.eventData, lastStepDuration);

            //15 seconds
            if ((sceneStep = (sceneStep + 1)) > 50 * 15)
            {
                break;
            }
        }

        // Appends a closing frame with each actor's resting transform, reusing the tick of its
        // last recorded frame. That read needs at least one recorded frame per actor, or the index
        // becomes -1.
        for (var i = 0; i < size; i++)
        {

            var a = scene.FindActor(i) as DPPEActor;

            var finalFrame = new SimulationData
            {
				Ticks = simComponentData.simDatas[i][simComponentData.simDatas[i].Count - 1].Ticks,
                Transform = new Transformation2D(a.Position.ToVector2i(), new Quaternion(a.Rotation.x, a.Rotation.y, a.Rotation.z, a.Rotation.w))
            };

            simComponentData.simDatas[i].Add(finalFrame);

            simComponentData.frameCounts[i]++;
            simComponentData.totalFrames++;

        }

        // Flattens the lists in actor order; frameCounts is how a consumer splits the array back
        // per actor, so totalFrames must match the sum of the list lengths.
        simData = new SimulationData[simComponentData.totalFrames];

        var index = 0;

        for (var i = 0; i < simComponentData.simDatas.Length; i++)
        {
            for (var j = 0; j < simComponentData.simDatas[i].Count; j++)
            {
                simData[index] = simComponentData.simDatas[i][j];
                index++;
            }
        }

        eventData = simComponentData.eventData.ToArray();

        frameCounts = simComponentData.frameCounts;

        return simComponentData;
    }


    /// <summary>
    /// Records the cue actor's position before the first step and after every step. It stops when
    /// the actor sleeps, a qualifying collision is seen, or the 751-step cap is passed. A missing
    /// actor 0 returns empty data.
    /// </summary>
    IFirstCollisionSimulationData RunSimulationToFirstCollisionInternal(DPPEScene scene, int framesPerSecond, ShotStartData shotData)
    {
        var simulationData = new ShotSimulationData();

        var actor = scene.FindActor(0) as DPPEActor;

        if (actor != null)
        {
            var sceneStep = 0;

            if (shotData != null)
            {
                Shoot(scene, shotData);
            }

            simulationData.positions.Add(actor.Position.ToVector2i());
            var hit = false;
            while (!actor.isSleeping && !hit)
            {
                scene.Step(framesPerSecond, false, true);

                simulationData.positions.Add(actor.Position.ToVector2i());

                hit = CollectFirstCollision(scene, actor.ID, ref simulationData);

                sceneStep++;

                //15 sec
                if (sceneStep > 50 * 15)
                {
                    break;
                }
            }
        }

        return simulationData;
    }

    /// <summary>
    /// Projects each predicted next position onto the shot direction. Whenever that progress
    /// reaches minPos and no target exists yet, it casts a centre ray and two side rays from the
    /// actor.
    /// </summary>
    IFirstCollisionSimulationData RunStraightSimulationToFirstCollisionInternal(DPPEScene scene, int framesPerSecond, ShotStartData shotData)
    {
        var actor = scene.FindActor(0) as DPPEActor;

        var dir = new Vector2Int(shotData.Direction).Normalize();
        var start = actor.Position;

        var simulationData = new ShotSimulationData();
        simulationData.positions = new List<Vector2i>();

        Shoot(scene, shotData);

        var sceneStep = 0;
        var hit = false;

        simulationData.positions.Add(actor.Position.ToVector2i());

        long minPos = 0;

        DPPECollision target = null;

        while (!actor.isSleeping && !hit)
        {

            // Predicted position after one frame, using velocity divided by the frame rate.
            var curFrame = actor.Position + (actor.Velocity / framesPerSecond);
            // Multiplying the displacement by dir gives progress along the shot line, which is
            // compared with minPos.
            long curPos = ((curFrame) - start) * dir;

            if (curPos >= minPos && target == null)
            {
                //Get future position, get cur_to_new dir, do a raycast for midddle, two sides
                minPos = ((actor.Position + (dir * COLLISION_PRECHECK_DISTANCE)) - start) * dir;
                var collisions = new List<DPPECollision>();
                collisions.AddRange(scene.GetRaycastCollisions(0, actor.Position, dir, COLLISION_PRECHECK_DISTANCE, true));
                collisions.AddRange(scene.GetRaycastCollisions(0, actor.Position, dir.RotateByDegrees(COLLISION_PRECHECK_ANGLE_SPREAD * 1000), COLLISION_PRECHECK_DISTANCE, true));
                collisions.AddRange(scene.GetRaycastCollisions(0, actor.Position, dir.RotateByDegrees(-COLLISION_PRECHECK_ANGLE_SPREAD * 1000), COLLISION_PRECHECK_DISTANCE, true));
                // Once sorted by DPPECollision's own ordering, the first entry becomes the target
                // and stops further prechecks.
                collisions.Sort();
                if (collisions.Count > 0)
                    target = collisions[0];
            }

            // The second flag is true only while no raycast target has been found.
            scene.Step(framesPerSecond, target == null, true);

            simulationData.positions.Add(actor.Position.ToVector2i());

            hit = CollectFirstCollision(scene, actor.ID, ref simulationData);

            sceneStep++;

            //15 sec
            if (sceneStep > 50 * 15)
            {
                break;
            }
        }

        return simulationData;
    }

    void Shoot(DPPEScene scene, ShotStartData shotData)
    {
        if (shotData == null) return;

        var actor = scene.FindActor(0) as DPPEActor;

        if (actor != null)
        {
            // Integer math multiplies before dividing, so a direction X of 100 gives 100 * 8 / 2 =
            // 400.
            var velocity = actor.Velocity = new Vector2Int(shotData.Direction.X * 8 / 2, shotData.Direction.Y * 8 / 2);

            var up = new Vector3Int(0, 1, 0);
            var vel = new Vector3Int(velocity.X, 0, velocity.Y);
            // Up crossed with the horizontal velocity gives a horizontal vector perpendicular to
            // the shot, used as the sideways spin axis.
            var leftRight = Vector3Int.Cross(up, vel);

            vel.Normalize();
            leftRight.Normalize();

            //down up
            vel = vel * shotData.SpinX / 1000;
            //left right

            leftRight = leftRight * shotData.SpinY / 1000;

            leftRight = leftRight * 200;
            vel = vel * 200;

            actor.AngularVelocity = vel + leftRight;
            // Puts the cue actor back in motion as sliding, with group ID 0, so the next Step
            // moves it.
            actor.LastGroupID = 0;
            actor.IsActive = true;
            actor.State = State.Sliding;
        }
    }

    /// <summary>
    /// Returns true if any event from the last step involves the actor under the rule below. Across
    /// calls it keeps only the event with the earliest Collision.Time in the shared simulationData.
    /// </summary>
    bool CollectFirstCollision(DPPEScene scene, int actorId, ref ShotSimulationData simulationData)
    {
        var res = false;
        var evts = scene.GetLastEvents();

        for (var i = 0; i < evts.Count; i++)
        {
            DPPECollision collision = (DPPECollision)evts[i].Collision;

            // && binds tighter than ||, so each side pairs an actor ID with that actor's own
            // trigger flag. The actor itself must not be a trigger; its contact with a trigger,
            // such as a pocket, counts as the first collision.
            if (evts[i].SphereID == actorId && collision.Actor1.isTrigger == false || evts[i].OtherID == actorId && collision.Actor2.isTrigger == false)
            {
                if (simulationData.collisionEvent != null)
                {
                    if (evts[i].Collision.Time < simulationData.collisionEvent.Collision.Time)
                    {
                        simulationData.collisionEvent = evts[i];
                    }
                }
                else
                {
                    simulationData.collisionEvent = evts[i];
                }
                res = true;
            }
        }

        return res;
    }
}
}
