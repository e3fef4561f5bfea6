/*
 * Keeps named camera poses and tweens the main camera to them with iTween. Init fills
 * cameraPresets by instantiating the CameraPositions prefab, reading each leaf transform's world
 * position and Euler rotation under its object name, then destroying the instance.
 * MoveAndRotateCamera looks a name up there, substitutes "Default" when the name is absent, and
 * starts a rotate tween and a move tween of equal length. Subclasses add presets and behavior on
 * top, and Destroy stops any tweens on the camera object.
 */
using System.Collections.Generic;
using System.Linq;
using Drarorel.Diagnostics;
using UnityEngine;

namespace Assets.Scripts.Pool.View.Camera
{
    /// <summary>
    /// A world position paired with Euler angles in degrees, copied from a preset transform.
    /// </summary>
    public struct CameraTransform
    {
        private Vector3 position;
        private Vector3 rotation;

        public CameraTransform(Vector3 position, Vector3 rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 Position { get { return position; } }
        public Vector3 Rotation { get { return rotation; } }
    }
    public class BaseCameraController : MonoBehaviorDrarorel
    {
        public const string DefaultCamera = "Default";

        protected UnityEngine.Camera camera;
        protected UnityEngine.Camera roomCamera;

        /// <summary>
        /// Stays empty until Init runs and is keyed by leaf object name.
        /// </summary>
        protected Dictionary<string, CameraTransform> cameraPresets = new Dictionary<string, CameraTransform>();

        public BaseCameraController()
        {
            camera = UnityEngine.Camera.main;
            roomCamera = CameraUtil.GetCameraByName("camera_room");
        }

        public virtual void Init()
        {
            cameraPresets = GetCameraPresets();
        }

        public virtual void Destroy()
        {
            iTween.Stop(camera.gameObject.gameObject);
        }

        public virtual void Disable() { }

        /// <summary>
        /// Evaluates a quadratic Bézier curve by de Casteljau's method: it lerps each pair of
        /// points, then lerps those results. With p1=(0,0,0), p2=(0,10,0), p3=(10,10,0) and t=0.5,
        /// a=(0,5,0), b=(5,10,0) and the result is (2.5,7.5,0).
        /// </summary>
        protected Vector3 Casteljau(Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            Vector3 a = Vector3.Lerp(p1, p2, t);
            Vector3 b = Vector3.Lerp(p2, p3, t);
            return Vector3.Lerp(a, b, t);
        }

        private Dictionary<string, CameraTransform> GetCameraPresets()
        {
            GameObject prefab = Pool.Assets.GetPrefabByPath<GameObject>("Prefabs/CameraPositions");

            if (prefab != null)
            {
                GameObject go = GameObject.Instantiate(prefab);

                // Only transforms with no children become presets, so grouping objects are
                // skipped. Two leaves with the same name make ToDictionary throw.
                var presets = go.GetComponentsInChildren<Transform>()
                                              .Where(x => x.childCount == 0)
                                              .ToDictionary(obj => obj.name, obj => new CameraTransform(obj.position, obj.rotation.eulerAngles));

                GameObject.Destroy(go);

                return presets;
            }
            else return new Dictionary<string, CameraTransform>();
        }

        protected void MoveAndRotateCamera(string position, float duration)
        {
            if (!cameraPresets.ContainsKey(position))
            {
                Drarorel.Diagnostics.Logger.WriteWarning("BaseCameraController MoveAndRotateCamera", "Invalid position: " + position);
                position = DefaultCamera;
            }

            var transform = cameraPresets[position];

            iTween.RotateTo(camera.gameObject.gameObject, transform.Rotation, duration);
            iTween.MoveTo(camera.gameObject.gameObject, transform.Position, duration);
        }
    }
}
