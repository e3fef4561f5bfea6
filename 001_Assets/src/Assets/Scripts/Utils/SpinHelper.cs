/*
 * Turns simulated shot data into scene-space trajectory data, and separately blends a sampled
 * trajectory table by spin and power. GetSpinTrajectory divides simulation X/Y coordinates by
 * 1000, maps them onto the scene's X/Z plane at height 0 and adds an offset. When the shot has a
 * collision event, it also records the first actor's travel direction into that collision. The
 * private interpolator loads the sample table on its first call, then trilinearly blends eight
 * table entries chosen by spin X, spin Y and power magnitude.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarorel.Physics.Framework.Impl;
using Drarorel.DPPE.events;
using Drarorel.DPPE.collisions;

public class BallSpinData
{
    public List<Vector3> trajectoryPositions;
    public DPPEEvent collisionEvent;
    /// <summary>
    /// Set from the first collision actor's last position to its position at the collision; stays
    /// zero when the shot has no collision event. It is not normalized.
    /// </summary>
    public Vector3 lastDirection;

    public BallSpinData()
    {
        trajectoryPositions = new List<Vector3>();
    }
}

namespace Assets.Scripts.Utils
{
    public static class SpinHelper
    {
        /// <summary>
        /// Static, so the parsed table is shared by all callers and parsed at most once.
        /// </summary>
        private static sampler.SamplerDataParser dp;
        
        static SpinHelper()
        {
        }
        private static float[] GetInterpolatedSpinTrajectory(Vector3 power, float spinX, float spinY)
        {
            if (dp == null)
            {
                dp = new sampler.SamplerDataParser();
                dp.ParseFile();
            }

            // Spin axes span -1..1 in 30 steps (31 samples each); power magnitude spans 1..8 in 40
            // steps (41 samples).
            int numSpinDivisions = 30;
            int numPowerDivisions = 30;
            int numPositionDivisions = 40;

            // Spin is shifted to 0..2 and divided by the 2/30 step, e.g. spinX 0.1 gives
            // 1.1/0.0667 = 16.5, so floor 16 and ceil 17; a value on a sample gives equal floor
            // and ceil.
            int spinXFloor = (int)Mathf.Floor((spinX + 1) / (2.0f / numSpinDivisions));
            int spinXCeil = (int)Mathf.Ceil((spinX + 1) / (2.0f / numSpinDivisions));

            int spinYFloor = (int)Mathf.Floor((spinY + 1) / (2.0f / numPowerDivisions));
            int spinYCeil = (int)Mathf.Ceil((spinY + 1) / (2.0f / numPowerDivisions));

            // Power magnitude 1 maps to index 0 and 8 to index 40, e.g. magnitude 3 gives 2/0.175
            // = 11.43, so 11 and 12.
            int powerFloor = (int)Mathf.Floor((power.magnitude - 1) / (7.0f / numPositionDivisions));
            int powerCeil = (int)Mathf.Ceil((power.magnitude - 1) / (7.0f / numPositionDivisions));

            // Flat index with power varying fastest, then spin X with stride 41, then spin Y with
            // stride 31*41 = 1271, e.g. power 11, spinX 16, spinY 15 gives 11 + 656 + 19065 =
            // 19732. In each name, the words give spin X, spin Y, then power.
            int floorFloorFloor = powerFloor + spinXFloor * (numPositionDivisions+1) + spinYFloor * ((numSpinDivisions+1) * (numPositionDivisions+1));
            int ceilFloorFloor = powerFloor + spinXCeil * (numPositionDivisions+1) + spinYFloor * ((numSpinDivisions+1) * (numPositionDivisions+1));
            int floorCeilFloor = powerFloor + spinXFloor * (numPositionDivisions+1) + spinYCeil * ((numSpinDivisions+1) * (numPositionDivisions+1));
            int ceilCeilFloor = powerFloor + spinXCeil * (numPositionDivisions+1) + spinYCeil * ((numSpinDivisions+1) * (numPositionDivisions+1));

            int floorFloorCeil = powerCeil + spinXFloor * (numPositionDivisions+1) + spinYFloor * ((numSpinDivisions+1) * (numPositionDivisions+1));
            int ceilFloorCeil = powerCeil + spinXCeil * (numPositionDivisions+1) + spinYFloor * ((numSpinDivisions+1) * (numPositionDivisions+1));
            int floorCeilCeil = powerCeil + spinXFloor * (numPositionDivisions+1) + spinYCeil * ((numSpinDivisions+1) * (numPositionDivisions+1));
            int ceilCeilCeil = powerCeil + spinXCeil * (numPositionDivisions+1) + spinYCeil * ((numSpinDivisions+1) * (numPositionDivisions+1));


            // Fraction of the way between the two spin X samples, e.g. 1.1 between 1.0667 and
            // 1.1333 gives 0.5; it stays 0 when both samples coincide, avoiding division by zero.
            float spinXFloorRatio = spinXFloor * (2.0f / numSpinDivisions);
            float spinXCeilRatio = spinXCeil * (2.0f / numSpinDivisions);
            float floorRatio = 0;
            if (spinXCeilRatio - spinXFloorRatio != 0)
                floorRatio = (spinX + 1 - spinXFloorRatio) / (spinXCeilRatio - spinXFloorRatio);

            float spinYFloorRatio = spinYFloor * (2.0f / numPowerDivisions);
            float spinYCeilRatio = spinYCeil * (2.0f / numPowerDivisions);
            float rightRatio = 0;
            if (spinYCeilRatio - spinYFloorRatio != 0)
                rightRatio = (spinY + 1 - spinYFloorRatio) / (spinYCeilRatio - spinYFloorRatio);

            float powerFloorRatio = powerFloor * (7.0f / numPositionDivisions);
            float powerCeilRatio = powerCeil * (7.0f / numPositionDivisions);
            float ceilingRatio = 0;
            if (powerCeilRatio - powerFloorRatio != 0)
                ceilingRatio = (power.magnitude - 1 - powerFloorRatio) / (powerCeilRatio - powerFloorRatio);
            
            // Blends first along spin X, then pairs the results along spin Y, then blends the two
            // power layers by ceilingRatio.
            float[] leftTopFloor = GetInterpolatedArray(dp.trajectories[floorFloorFloor], dp.trajectories[ceilFloorFloor], floorRatio);
            float[] leftBottomFloor = GetInterpolatedArray(dp.trajectories[floorCeilFloor], dp.trajectories[ceilCeilFloor], floorRatio);
            float[] rightTopFloor = GetInterpolatedArray(dp.trajectories[floorFloorCeil], dp.trajectories[ceilFloorCeil], floorRatio);
            float[] rightBottomFloor = GetInterpolatedArray(dp.trajectories[floorCeilCeil], dp.trajectories[ceilCeilCeil], floorRatio);

            float[] topFloor = GetInterpolatedArray(leftTopFloor, leftBottomFloor, rightRatio);
            float[] bottomFloor = GetInterpolatedArray(rightTopFloor, rightBottomFloor, rightRatio);

            return GetInterpolatedArray(topFloor, bottomFloor, ceilingRatio);
        }

        /// <summary>
        /// This overload turns the table's short entries into floats during the first blend.
        /// </summary>
        private static float[] GetInterpolatedArray(short[] a1, short[] a2, float ratio)
        {
            // Output takes the shorter input's length; ratio 0 returns a1's values and 1 returns
            // a2's.
            float[] interpolated = new float[Mathf.Min(a1.Length, a2.Length)];

            for (int i = 0; i < interpolated.Length; i++)
            {
                interpolated[i] = (1.0f - ratio) * a1[i] + ratio * a2[i];
            }

            return interpolated;
        }

        private static float[] GetInterpolatedArray(float[] a1, float[] a2, float ratio)
        {
            float[] interpolated = new float[Mathf.Min(a1.Length, a2.Length)];
            
            for (int i = 0; i < interpolated.Length; i++)
            {
                interpolated[i] = (1.0f - ratio) * a1[i] + ratio * a2[i];
            }
            
            return interpolated;
        }

        public static BallSpinData GetSpinTrajectory(ShotSimulationData bd, Vector3 sceneOffset)
        {
            // No positions yields null rather than empty data.
            if (bd.positions.Count < 1) return null;

            if (bd.positions.Count < 2)
            {
                // A lone position is duplicated so the trajectory has two points; this changes the
                // caller's list.
                bd.positions.Add(bd.positions[0]);
            }
            
            BallSpinData data = new BallSpinData();
            for (int i = 0; i < bd.positions.Count; i++)
            {
                // E.g. simulation (1500, -250) becomes scene (1.5, 0, -0.25) before the offset is
                // added.
                Vector3 position = new Vector3(bd.positions[i].X / 1000f, 0, bd.positions[i].Y / 1000f);
                position += sceneOffset;
                data.trajectoryPositions.Add(position);
            }
            
            if (bd.collisionEvent != null)
            {
                // The 'as' cast leaves collisionEvent null if the event is not a DPPEEvent.
                data.collisionEvent = bd.collisionEvent as DPPEEvent;
                
                // An explicit cast, so a collision of another type throws InvalidCastException.
                var collision = (DPPECollision)bd.collisionEvent.Collision;
                
                Vector3 end = new Vector3(collision.Actor1.Position.X / 1000f, 0, collision.Actor1.Position.Y / 1000f);
                Vector3 start = new Vector3(collision.Actor1.LastPosition.X / 1000f, 0, collision.Actor1.LastPosition.Y / 1000f);
                
                // sceneOffset is omitted because it would cancel in the subtraction.
                data.lastDirection = end - start;
            }
            
            return data;

        }
    }
}
