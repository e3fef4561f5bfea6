/*
 * Event that pairs a cue ball placing status with a world-space Vector3 position. Both are set in
 * the constructor.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.Match
{
    public class CueBallPlacingEvent : AbstractEvent
    {
        public CueBallPlacingStatus Status;
        public Vector3 Position;

        public CueBallPlacingEvent(CueBallPlacingStatus status, Vector3 position)
        {
            Status = status;
            Position = position;
        }
    }
}
