/*
 * Replays a remote opponent's aim on this client. Each RoomAimChangedEvent is converted from
 * physics units into a drag vector, and Update eases the drawn direction toward it through the
 * base DrawAimLine pipeline. Shot, time-out and aim-stop events end the replay and clear the aim,
 * and Shoot is overridden to do nothing.
 */
using UnityEngine;
using Drarorel.Multiplayer.Maths;
using Vector2 = UnityEngine.Vector2;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rooms.Messages;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Events.Match;

namespace Assets.Scripts.Pool.View.Aiming
{
    public class AimShooterOpponent : AimShooterBase
    {
        private Vector3 oldAimDirection = Vector3.zero;
        private Vector3 aimDirection;

        private bool isAiming;
        private RoomAimChangedEvent lastAimEvent;

        public AimShooterOpponent() : base()
        {
        }

        public override void Init(GameObject cueBall, MatchPlayer player)
        {
            base.Init(cueBall, player);

            // These listeners come on top of those registered by base Init, and Destroy removes
            // them.
            Pool.Observer.AddListener<RoomAimChangedEvent>(HandleAimDirectionChanged);
            Pool.Observer.AddListener<PlayShotEvent>(HandleShot);
            Pool.Observer.AddListener<AimStoppedEvent>(HandleAimStopped);
            Pool.Observer.AddListener<TimeOutEvent>(HandleTimeOut);

            // Replaces the window set by base Init; at 60 fps it keeps 30 samples.
            SetNumOfLastDirections(2);
        }

        public override void Destroy()
        {
            base.Destroy();

            Pool.Observer.RemoveListener<RoomAimChangedEvent>(HandleAimDirectionChanged);
            Pool.Observer.RemoveListener<PlayShotEvent>(HandleShot);
            Pool.Observer.RemoveListener<AimStoppedEvent>(HandleAimStopped);
            Pool.Observer.RemoveListener<TimeOutEvent>(HandleTimeOut);
        }

        public override void Update()
        {
            if (isAiming)
            {
                // Each frame covers deltaTime × 10 of the remaining gap, about 0.17 at 60 fps, and
                // covers all of it once a frame lasts 0.1 s or more.
                Vector3 dir = Vector3.Lerp(oldAimDirection, aimDirection, Mathf.Clamp01(Time.deltaTime * 10f));
                oldAimDirection = dir;
                DrawAimLine(dir);
            }
        }

        private void HandleShot(PlayShotEvent e)
        {
            isAiming = false;
            alreadyShot = true;
            ResetAiming();
        }

        private void HandleTimeOut(TimeOutEvent e)
        {
            isAiming = false;
            ResetAiming();
        }

        private void HandleAimStopped(AimStoppedEvent e)
        {
            isAiming = false;
            ResetAiming();
        }

        protected override void ResetAiming()
        {
            // The blend start, the target and the spin are cleared before the base reset hides the
            // lines.
            oldAimDirection = Vector3.zero;
            aimDirection = Vector3.zero;
            spin = Vector2.zero;
            base.ResetAiming();
        }

        private void HandleAimDirectionChanged(RoomAimChangedEvent e)
        {
            // The next blend starts from the previous target, not from the direction drawn last.
            oldAimDirection = aimDirection;

            // Spin is set first because RawDirFromShootVec reads it to pick the power ceiling.
            spin = Pool.Model.Physics.GetSpinFromPhx(e.spin);
            aimDirection = RawDirFromShootVec(-Pool.Model.Physics.GetDirectionFromPhx(e.direction));

            isAiming = true;
            // Draws at once instead of waiting for the next frame's Update.
            Update();
        }

        /// <summary>
        /// Does nothing; this class only ends aiming when the opponent shoots.
        /// </summary>
        public override void Shoot(Vector3 direction, Rigidbody rb = null)
        {
        }
    }
}
