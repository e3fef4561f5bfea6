/*
 * Drives the main camera during a match. On Start it picks an overhead position from the screen's
 * aspect ratio, then slides the camera along a curve from wherever it is to that spot while
 * rotating it to look straight down. When the rotation finishes, it subscribes to zoom-in,
 * zoom-out and stop-playback events, shows the lamp and reports the slide-in as done. Zoom-in
 * shifts the camera toward whichever table edge the cue is near, and zoom-out returns it overhead.
 * Each new move first stops running tweens on the camera, and Disable drops the listeners.
 */
using Assets.Scripts.Pool.Events.Camera;
using Assets.Scripts.Pool.Events.Match;
using UnityEngine;

namespace Assets.Scripts.Pool.View.Camera
{
    public class BaseMatchCameraController : BaseCameraController
    {
        /// <summary>
        /// Margin that keeps an aspect only a rounding error above a threshold from counting as
        /// greater.
        /// </summary>
        private const float EPSILON = 0.01f;

        private const float ASPECT_RATIO_4to3 = 4f / 3f;
        private const float ASPECT_RATIO_3to2 = 3f / 2f;
        private const float ASPECT_RATIO_16to9 = 16f / 9f;
        private const float ASPECT_RATIO_16to10 = 16f / 10f;

        protected Vector3 ingamePosition;
        protected Vector3 startPosition;

        /// <summary>
        /// Cue x and z bounds in world units; a cue outside them makes the aiming methods shift the
        /// camera.
        /// </summary>
        protected float MINX = 5f, MAXX = 15f, MINZ = 8f, MAXZ = 11.3f;

        /// <summary>
        /// A pitch of 90 degrees points the camera straight down, and the 180 degree yaw turns it
        /// half around.
        /// </summary>
        protected Vector3 ingameRotation = new Vector3(90f, 180f, 0f);

        // Start position zoom in 
        protected Vector3 menuInBetweenPositionZoomIn = new UnityEngine.Vector3(10f, 40f, 60f);

        /// <summary>
        /// Seconds taken by both the opening slide and its rotation.
        /// </summary>
        protected float animationTime = 0.8f;


        /// <summary>
        /// The target position must be set before OnInit, because OnInit animates toward it.
        /// </summary>
        public void Start()
        {
            InitIngamePosition();
            OnInit();
        }

        protected virtual void OnInit()
        {
            MoveCameraOverTable();
            // hidding LampHandeler 
            Pool.Observer.FireEvent(new ToggleLampVisibleEvent(false));
        }

        /// <summary>
        /// Wider screens get a lower camera: above 3:2 (aspect over about 1.51) y is 37.8, between
        /// 4:3 and 3:2 it is 40, and 4:3 or narrower uses 43. A 16:10 screen (1.6) exceeds 1.5 by
        /// more than 0.01, so it gets the first position, while exactly 1.5 gets the 3:2 one.
        /// </summary>
        private void InitIngamePosition()
        {
            // for screen ratio greater than 4:3
            if (IsAspectRatioGreaterThan(ASPECT_RATIO_4to3))
            {
                // for screen ratio greater than 3:2
                if (IsAspectRatioGreaterThan(ASPECT_RATIO_3to2))
                {
                    // center camera option for 16:9
                    ingamePosition = new UnityEngine.Vector3(10.0f, 37.8f, 9.0f);
                }
                else
                {
                    // center camera option for 3:2
                    ingamePosition = new UnityEngine.Vector3(10.0f, 40f, 9.5f);
                }
            }
            else
            {
                // center camera for 4:3 
                ingamePosition = new Vector3(10.0f, 43f, 10.0f);
            }
        }

        /// <summary>
        /// These listeners are added only in HandleInitialAnimationComplete.
        /// </summary>
        public override void Disable()
        {
            base.Disable();
            Pool.Observer.RemoveListener<TableCamZoomInEvent>(HandleTableCamZoomInEvent);
            Pool.Observer.RemoveListener<TableCamZoomOutEvent>(HandleTableCamZoomOutEvent);
            Pool.Observer.RemoveListener<StopPlaybackEvent>(HandleStopPlayback);
        }

        /// <summary>
        /// With force, the camera snaps into place and the completion handler runs at once.
        /// Otherwise a 0-to-1 value tween drives CameraSetPositionByRatioZoomIn and a rotation
        /// tween calls HandleInitialAnimationComplete. iTween receives both callbacks as
        /// method-name strings, so renaming either method silently breaks the hookup.
        /// </summary>
        protected void MoveCameraOverTable(bool force = false)
        {
            StopAllTweens();

            if (force)
            {
                this.camera.gameObject.transform.position = ingamePosition;
                this.camera.gameObject.transform.rotation = Quaternion.Euler(ingameRotation);
                HandleInitialAnimationComplete();
            }
            else
            {
                // Captured so the curve begins at the camera's current spot.
                startPosition = this.camera.gameObject.transform.position;

                iTween.ValueTo(this.camera.gameObject,
                             iTween.Hash("from", 0f,
                                         "to", 1f,
                                         "time", animationTime,
                                         "onupdatetarget", this.camera.gameObject,
                                         "onupdate", "CameraSetPositionByRatioZoomIn"));

                // The follow-up is triggered by this rotation's completion, not by the move; both
                // tweens last animationTime.
                iTween.RotateTo(this.camera.gameObject,
                              iTween.Hash("rotation", ingameRotation,
                                          "time", animationTime,
                                          "easetype", iTween.EaseType.easeInQuad,
                                          "oncomplete", "HandleInitialAnimationComplete"));

                // hidding LampHandeler 
                Pool.Observer.FireEvent(new ToggleLampVisibleEvent(false));
            }
        }

        /// <summary>
        /// Moves back over 3 seconds to the overhead spot and restores the downward rotation over 1
        /// second.
        /// </summary>
        private void PositionCameraForShooting(float duration = 3)
        {
            StopAllTweens();

            iTween.MoveTo(this.camera.gameObject.gameObject, ingamePosition, 3);
            iTween.RotateTo(this.camera.gameObject.gameObject, ingameRotation, 1);
        }

        /// <summary>
        /// Uses the same aspect thresholds as InitIngamePosition to choose an offset rule, then
        /// tweens to the shifted spot.
        /// </summary>
        private void PositionCameraForAiming(Vector3 cuePosition, float duration = 1f)
        {
            Vector3 newPosition = ingamePosition;
            if (IsAspectRatioGreaterThan(ASPECT_RATIO_4to3))
            {
                // for screen ratio greater than 3:2
                if (IsAspectRatioGreaterThan(ASPECT_RATIO_3to2))
                {
                    // for 16:9
                    newPosition = MovedCameraPositionFor16to9(ingamePosition, cuePosition);
                }
                else
                {
                    // for 3:2
                    newPosition = MovedCameraPositionFor3to2(ingamePosition, cuePosition);
                }
            }
            else
            {
                // for 4:3
                newPosition = MovedCameraPositionFor4to3(ingamePosition, cuePosition);
            }

            StopAllTweens();
            iTween.MoveTo(this.camera.gameObject.gameObject, newPosition, duration);
            iTween.RotateTo(this.camera.gameObject.gameObject, ingameRotation, 1);
        }

        /// <summary>
        /// Each axis is tested on its own, so a cue in a corner shifts both x and z. With ingame
        /// (10,43,10) and the cue at (3,0,12), x&lt;5 gives x 8.8 and y 44, and z&gt;11.3 gives z
        /// 10.5, for a result of (8.8,44,10.5).
        /// </summary>
        private Vector3 MovedCameraPositionFor4to3(Vector3 ingamePosition, Vector3 cuePosition)
        {
            Vector3 newPosition = ingamePosition;

            if (cuePosition.z < MINZ) newPosition.z = newPosition.z - 0.5f;
            if (cuePosition.z > MAXZ) newPosition.z = newPosition.z + 0.5f;


            if (cuePosition.x < MINX)
            {
                newPosition.x = newPosition.x - 1.2f;
                newPosition.y = 44;
            }
            if (cuePosition.x > MAXX)
            {
                newPosition.x = newPosition.x + 1.2f;
                newPosition.y = 44;
            }
            return newPosition;
        }
        /// <summary>
        /// The x shift reuses the 1.5 ratio constant as a distance, and any shift raises y to 41.
        /// With ingame (10,40,9.5) and the cue at (16,0,7), the result is (11.5,41,9.1).
        /// </summary>
        private Vector3 MovedCameraPositionFor3to2(Vector3 ingamePosition, Vector3 cuePosition)
        {
            Vector3 newPosition = ingamePosition;

            if (cuePosition.x < MINX)
            {
                newPosition.x = newPosition.x - ASPECT_RATIO_3to2;
                newPosition.y = 41;
            }
            if (cuePosition.x > MAXX)
            {
                newPosition.x = newPosition.x + ASPECT_RATIO_3to2;
                newPosition.y = 41;
            }

            if (cuePosition.z < MINZ)
            {
                newPosition.z = newPosition.z - (0.4f);
                newPosition.y = 41;
            }
            if (cuePosition.z > MAXZ)
            {
                newPosition.z = newPosition.z + 1f;
                newPosition.y = 41;
            }
            return newPosition;
        }
        /// <summary>
        /// An x shift of 1 leaves the height alone, and only z shifts raise y to 41. With ingame
        /// (10,37.8,9) and the cue at (4,0,12), the result is (9,41,10.5).
        /// </summary>
        private Vector3 MovedCameraPositionFor16to9(Vector3 ingamePosition, Vector3 cuePosition)
        {
            Vector3 newPosition = ingamePosition;

            if (cuePosition.x < MINX)
            {
                newPosition.x = newPosition.x - 1f;
            }
            if (cuePosition.x > MAXX)
            {
                newPosition.x = newPosition.x + 1f;
            }

            if (cuePosition.z < MINZ)
            {
                newPosition.z = newPosition.z - (0.4f);
                newPosition.y = 41;
            }
            if (cuePosition.z > MAXZ)
            {
                newPosition.z = newPosition.z + 1.5f;
                newPosition.y = 41;
            }
            return newPosition;
        }

        /// <summary>
        /// The ratio runs from 0 to 1 over the slide. At 0 the camera is at startPosition and at 1
        /// it is at ingamePosition, and the curve bends toward the midpoint (10,40,60) without
        /// reaching it. At 0.5 the position is 0.25·start + 0.5·mid + 0.25·ingame.
        /// </summary>
        private void CameraSetPositionByRatioZoomIn(float ratio)
        {
            Vector3 newPosition = Casteljau(startPosition, menuInBetweenPositionZoomIn, ingamePosition, ratio);
            this.camera.gameObject.transform.position = newPosition;
        }

        /// <summary>
        /// Compares camera.aspect (width over height) and is true only when it exceeds the given
        /// ratio by more than epsilon.
        /// </summary>
        private bool IsAspectRatioGreaterThan(float aspectRatio, float epsilon = EPSILON)
        {
            return (this.camera.aspect - aspectRatio) > epsilon;
        }

        private bool IsAspectRatio(float aspectRatio, float epsilon = EPSILON)
        {
            return Mathf.Abs(aspectRatio - this.camera.aspect) < epsilon;
        }

        #region Animation

        protected virtual void StopAllTweens()
        {
            iTween.Stop(this.camera.gameObject.gameObject);
        }

        /// <summary>
        /// Listeners are registered here rather than in Start, so zoom events that arrive during
        /// the slide-in are ignored. An override that skips base leaves them unregistered.
        /// </summary>
        protected virtual void HandleInitialAnimationComplete()
        {
            Pool.Observer.AddListener<TableCamZoomInEvent>(HandleTableCamZoomInEvent);
            Pool.Observer.AddListener<TableCamZoomOutEvent>(HandleTableCamZoomOutEvent);
            Pool.Observer.AddListener<StopPlaybackEvent>(HandleStopPlayback);

            Pool.Observer.FireEvent(new ToggleLampVisibleEvent(true));
            Pool.Observer.FireEvent(new CameraAnimationDoneEvent(CameraAnimationDoneEvent.CameraAnimationType.MatchStartSlideIn));
        }

        /// <summary>
        /// Zoom-in places the camera for aiming at the event's cue position.
        /// </summary>
        private void HandleTableCamZoomInEvent(TableCamZoomInEvent e)
        {
            PositionCameraForAiming(e.CuePosition);
        }

        private void HandleTableCamZoomOutEvent(TableCamZoomOutEvent e)
        {
            PositionCameraForShooting();
        }

        private void HandleStopPlayback(StopPlaybackEvent e)
        {
            StopAllTweens();
        }

        #endregion
    }
}
