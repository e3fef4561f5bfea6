/*
 * Controls the club room camera as a state machine over Idle, InPosition and LookingAround. The
 * constructor subscribes to position-change and move-to-point events, and Init merges item presets
 * into the base presets and starts a tween to the Default preset. Each frame in Idle, holding the
 * mouse outside UI starts looking around; otherwise, once a short delay has passed, the camera
 * eases back to Default. LookingAround turns the camera within bounds around Default by mouse drag
 * and slides it sideways with the yaw, while InPosition does nothing. SetPosition moves to a named
 * preset and is ignored while looking around.
 */
using Assets.Scripts.Pool.Events.Camera;
using Drarorel.Diagnostics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Pool.View.Camera
{
    public class ClubCameraController : BaseCameraController
    {
        /// <summary>
        /// Seconds after entering Idle before the camera starts easing back to Default.
        /// </summary>
        private const float RESET_CAMERA_DELAY = 1;

        private RoomCameraState state;

        private Vector3 lastMousePosition;

        private string Position = BaseCameraController.DefaultCamera;

        /// <summary>
        /// Allowed yaw and pitch deviation from the Default preset, in degrees, while looking
        /// around.
        /// </summary>
        private float horizontalRotationBounds = 30,
                      verticalRotationBounds = 3;

        /// <summary>
        /// Degrees of turn per full screen width or height dragged. Dragging left by half the width
        /// (delta x -0.5) adds 34 degrees of yaw.
        /// </summary>
        private int horizontalRotationMultiplyer = 68,
                    verticalRotationMultiplyer = 10;

        /// <summary>
        /// Sideways shift in world units per degree of yaw away from Default, so 30 degrees gives
        /// 7.5.
        /// </summary>
        private float xMoveMultiplyer = 0.25f;

        private IEnumerator resetCoroutine;

        private float resetDelayEndTime;

        /// <summary>
        /// Subscribes at construction; Disable removes both listeners.
        /// </summary>
        public ClubCameraController()
        {
            Pool.Observer.AddListener<CameraChangePositionEvent>(OnCameraChangePosition);
            Pool.Observer.AddListener<CameraMoveToPointEvent>(SetOnPoint);
        }

        /// <summary>
        /// Assigning the current state again is dropped, so OnCameraStateChanged runs only on real
        /// transitions and runs before the field changes.
        /// </summary>
        private RoomCameraState State
        {
            get
            {
                return state;
            }

            set
            {
                if (!ShouldChangeState(state, value))
                    return;

                OnCameraStateChanged(state, value);
                state = value;
            }
        }

        public override void Init()
        {
            base.Init();
            // Item preset names must differ from base preset names, or ToDictionary throws on the
            // duplicate key.
            cameraPresets = cameraPresets.Concat(GetItemCameraPresets()).ToDictionary(obj => obj.Key, obj => obj.Value);
            SetPosition(Position, true);

            // Clears roll from this object's local rotation and keeps its pitch and yaw.
            var euler = transform.localRotation.eulerAngles;
            euler.z = 0;
            transform.localRotation = new Quaternion() { eulerAngles = euler };
        }

        private Dictionary<string, CameraTransform> GetItemCameraPresets()
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/ItemsCameraPositions");
            GameObject go = GameObject.Instantiate(prefab);

            // Only leaf transforms become presets, keyed by object name.
            var presets = go.GetComponentsInChildren<Transform>()
                                          .Where(x => x.childCount == 0)
                                          .ToDictionary(obj => obj.name, obj => new CameraTransform(obj.position, obj.rotation.eulerAngles));

            GameObject.Destroy(go);

            return presets;
        }

        public override void Disable()
        {
            base.Disable();
            Pool.Observer.RemoveListener<CameraChangePositionEvent>(OnCameraChangePosition);
            Pool.Observer.RemoveListener<CameraMoveToPointEvent>(SetOnPoint);
        }

        /// <summary>
        /// lastMousePosition is updated every frame in every state, so the first LookingAround
        /// frame sees only one frame's movement.
        /// </summary>
        public void Update()
        {
            var mousePos = Input.mousePosition;

            switch (State)
            {
                case RoomCameraState.Idle:
                    {
                        OnIdle();
                        break;
                    }

                case RoomCameraState.InPosition:
                    {
                        OnInPosition();
                        break;
                    }

                case RoomCameraState.LookingAround:
                    {
                        var mouseDelta = new Vector3();
                        // Dividing by screen size makes the multipliers mean degrees per full
                        // screen, whatever the resolution.
                        mouseDelta.x = (mousePos.x - lastMousePosition.x) / UnityEngine.Screen.width;
                        mouseDelta.y = (mousePos.y - lastMousePosition.y) / UnityEngine.Screen.height;
                        LookAround(mouseDelta);
                        break;
                    }
            }

            lastMousePosition = mousePos;
        }

        private void OnIdle()
        {
            if (CanLookAround())
            {
                State = RoomCameraState.LookingAround;
            }
            else if (resetDelayEndTime < Time.time)
            {
                // A factor of 3×deltaTime covers a fixed fraction of the remaining gap each frame,
                // which gives an ease-out; at 60 fps that is about 5% per frame.
                var lerpTime = Time.deltaTime * 3;
                transform.localRotation = new Quaternion() { eulerAngles = Vector3.Lerp(transform.localRotation.eulerAngles, cameraPresets[DefaultCamera].Rotation, lerpTime) };
                transform.localPosition = Vector3.Lerp(transform.localPosition, cameraPresets[DefaultCamera].Position, lerpTime);
            }
        }

        private void OnInPosition()
        {

        }

        private void LookAround(Vector3 mouseDelta)
        {
            // Releasing the button or moving over UI returns the state to Idle, but this frame's
            // drag is still applied.
            if (!CanLookAround())
                State = RoomCameraState.Idle;

            if (resetCoroutine != null)
                StopCoroutine(resetCoroutine);

            // localRotation
            var preset = cameraPresets[DefaultCamera];
            var localRot = transform.localRotation.eulerAngles;
            var localPos = transform.localPosition;
            localRot.y -= mouseDelta.x * horizontalRotationMultiplyer;
            localRot.y = Mathf.Clamp(localRot.y,
                                     preset.Rotation.y - horizontalRotationBounds,
                                     preset.Rotation.y + horizontalRotationBounds);

            localRot.x += mouseDelta.y * verticalRotationMultiplyer;
            localRot.x = Mathf.Clamp(localRot.x,
                                     preset.Rotation.x - verticalRotationBounds,
                                     preset.Rotation.x + verticalRotationBounds);

            transform.localRotation = new Quaternion() { eulerAngles = localRot };
            // The x offset follows the yaw offset, while y and z are reset to the preset. A yaw 10
            // degrees above Default puts x at the preset's x plus 2.5.
            transform.localPosition = new Vector3(preset.Position.x + (localRot.y - preset.Rotation.y) * xMoveMultiplyer,
                                                    preset.Position.y, 
                                                    preset.Position.z);
        }

        private bool ShouldChangeState(RoomCameraState oldState, RoomCameraState newState)
        {
            return oldState != newState;
        }

        /// <summary>
        /// Entering Idle stamps the end of the reset delay; entering the other two states stops
        /// camera tweens so they don't fight manual or preset movement.
        /// </summary>
        private void OnCameraStateChanged(RoomCameraState oldState, RoomCameraState newState)
        {
            switch (newState)
            {
                case RoomCameraState.Idle:
                    {
                        resetDelayEndTime = Time.time + RESET_CAMERA_DELAY;
                        break;
                    }
                case RoomCameraState.InPosition:
                case RoomCameraState.LookingAround:
                    {
                        iTween.Stop(this.camera.gameObject.gameObject);
                        break;
                    }
            }
        }

        /// <summary>
        /// Casts from the screen centre to the Floor layer within 1000 units and returns silently
        /// on a miss. It then places the camera back along the same view direction, at the hit
        /// distance plus the near clip distance, from the event point at floor height. The camera's
        /// rotation is left unchanged.
        /// </summary>
        private void SetOnPoint(CameraMoveToPointEvent e)
        {

            Ray r = camera.ScreenPointToRay(new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f)); // assuming camera to be fixed
            RaycastHit hit;
            if (!UnityEngine.Physics.Raycast(r, out hit, 1000f, (1 << LayerMask.NameToLayer("Floor"))))
                return; // in case floor is not sufficiently large

            float distance = hit.distance + camera.nearClipPlane;
            Ray ray = new Ray(new Vector3(e.pos.x, hit.point.y, e.pos.z), -r.direction); // assuming ray == r because camera is fixed

            iTween.MoveTo(this.camera.gameObject.gameObject, ray.GetPoint(distance), 0.7f);
        }

        private void OnCameraChangePosition(CameraChangePositionEvent e)
        {
            SetPosition(e.Position);
        }
        /// <summary>
        /// True when a UI object is selected, when the mouse is over UI, or when any touch is over
        /// UI.
        /// </summary>
        private bool IsPointerOverObject()
        {
            var touches = Input.touches;
            bool pointerOverSelect = false;

            for (int i = 0; i < touches.Length; ++i)
            {
                if (EventSystem.current.IsPointerOverGameObject(touches[i].fingerId))
                {
                    pointerOverSelect = true;
                }
            }

            return EventSystem.current.currentSelectedGameObject != null ||
                    EventSystem.current.IsPointerOverGameObject() ||
                    pointerOverSelect;
        }

        /// <summary>
        /// Needs the left button held, at most one touch, no UI under the pointer, and either Idle
        /// or LookingAround.
        /// </summary>
        private bool CanLookAround()
        {
            return !IsPointerOverObject() &&
                   Input.GetMouseButton(0) &&
                   Input.touchCount <= 1 &&
                   (State == RoomCameraState.Idle || State == RoomCameraState.LookingAround);
        }

        /// <summary>
        /// Ignored while looking around. "Default" maps to Idle, so the idle easing later pulls
        /// back toward it; any other name maps to InPosition.
        /// </summary>
        public void SetPosition(string position, bool forceInstantTransition = false)
        {
            if (State != RoomCameraState.Idle && State != RoomCameraState.InPosition)
                return;

            var newState = position.Equals(BaseCameraController.DefaultCamera) ?
                RoomCameraState.Idle :
                RoomCameraState.InPosition;

            // The state is set before the tween starts, because the tween stop on entering
            // InPosition would otherwise cancel the new move.
            State = newState;
            MoveAndRotateCamera(position, 1f);
        }
    }
}
