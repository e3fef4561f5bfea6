/*
 * Replays a recorded physics simulation on ball transforms and turns its recorded events into game
 * events on the shared observer. Integer positions and velocities are divided by the physics world
 * scale to get Unity units, and the static helpers apply the model's current ball state directly.
 */
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;
using UnityEngine;


namespace Assets.Scripts.Pool.Physics {
  public class PoolPhxPlayback : PhxPlayback {
    public PoolPhxPlayback(Transform[] transforms, int[] frameCounts, SimulationData[] simData, EventData[] eventData, int worldScale) 
      : base(transforms, frameCounts, simData, eventData, worldScale) {
    }

    protected override void PlaybackStarted() {
      base.PlaybackStarted();
    }

    /// <summary>
    /// Listeners learn the animation is over only after the base finish logic has run.
    /// </summary>
    protected override void PlaybackFinished() {
      base.PlaybackFinished();
      Pool.Observer.FireEvent(new PhysxAnimationFinishedEvent());
    }

    protected override void TriggerEvent(EventData e) {
      // Velocity is stored as integers, so with X 500 at scale 100 vx is 5.0; the simulation's Y
      // axis becomes Unity's Z.
      var vx = (float)e.Velocity.X / Pool.Model.Physics.WorldScale();
      var vz = (float)e.Velocity.Y / Pool.Model.Physics.WorldScale();
      var velocity = new Vector3(vx, 0.0f, vz);

      float speed = velocity.magnitude;

      // BallCollidedWithOtherBallEvent
      if (e.EventType == ShotEventType.BallCollisionOccured) {
        Pool.Observer.FireEvent(new BallCollidedWithOtherBallEvent(speed, 28f));
      }
      // BallCollidedWithCussionEvent
      else if (e.EventType == ShotEventType.CussionCollisionOccured) {
        // A cushion hit raises an event only when PairId is above zero.
        if (e.PairId > 0) {
          Pool.Observer.FireEvent(new BallCollidedWithCussionEvent(speed, 28f));
        }
      }
      // BallPocketingStartedEvent
      else if (e.EventType == ShotEventType.PocketCollisionOccured) {
          // The ball object is looked up by number, and the event gets the full velocity vector,
          // not just the speed.
          var ball = BallUtil.GetBallByNum(e.BallId).GetComponent<Ball>();
          Pool.Observer.FireEvent(new BallPocketingStartedEvent(ball, e.PairId, velocity, 28f));
      }
    }

    /// <summary>
    /// Positions and rotations are matched to transforms by index, so the model's arrays must be at
    /// least as long as transforms.
    /// </summary>
    public static void ShowCurrentBallPositions(Transform[] transforms) {
      Vector2i[] positions = Pool.Model.Physics.GetCurrentBallsPositions();
      Drarorel.Multiplayer.Maths.Quaternion[] quats = Pool.Model.Physics.GetCurrentBallsRotations();

      for (int i = 0; i < transforms.Length; i++) {
        Vector3 pos = new Vector3((positions[i].X / (float)Pool.Model.Physics.WorldScale()), 0.25f, (positions[i].Y / (float)Pool.Model.Physics.WorldScale()));
        transforms[i].localPosition = pos;
        transforms[i].rotation = new UnityEngine.Quaternion(quats[i].X, quats[i].Y, quats[i].Z, quats[i].W);
      }
    }

    public static void ShowCurrentBallPosition(Transform transform, int ballId) {
      Vector2i[] positions = Pool.Model.Physics.GetCurrentBallsPositions();
      Drarorel.Multiplayer.Maths.Quaternion[] quats = Pool.Model.Physics.GetCurrentBallsRotations();
      Vector3 pos = new Vector3((positions[ballId].X / (float)Pool.Model.Physics.WorldScale()), 0.25f, (positions[ballId].Y / (float)Pool.Model.Physics.WorldScale()));
      transform.localPosition = pos;
      transform.rotation = new UnityEngine.Quaternion(quats[ballId].X, quats[ballId].Y, quats[ballId].Z, quats[ballId].W);
    }
  }
}
