/*
 * Scales a mesh to fit inside a UI rectangle and can recenter it. The rectangle's world size,
 * shrunk by a safe margin, is divided by the mesh's world size: either its renderer bounds or the
 * extent it sweeps when turned about the up axis. The local scale is then multiplied by the
 * smaller of the x and y ratios, but never drops below minScale. Fitting reruns on start, on
 * becoming visible, and when the parent or children change.
 */
using System;
using Assets.Scripts.Pool;
using Drarorel.Core;
using Drarorel.Physics;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    internal class MeshUiFitter : MonoBehaviorDrarorel
    {
        [SerializeField]
        public MeshRenderer mesh;
        [SerializeField]
        public RectTransform parentRectTransform;
        [SerializeField]
        public float minScale = 1f;
        [SerializeField]
        public float safeMargin;
        [SerializeField]
        public bool IsObjectRotating;
        [SerializeField]
        public bool CenterObject;

        /// <summary>
        /// Set in Start. Until then FitToParentRect returns at once, so callbacks that arrive
        /// earlier do nothing.
        /// </summary>
        private bool inited = false;
        
        private void Start()
        {
            inited = true;
            FitToParentRect();
        }

        private void OnBecameVisible()
        {
            FitToParentRect();
        }

        private void OnTransformParentChanged()
        {
            FitToParentRect();
        }

        private void OnTransformChildrenChanged()
        {
            FitToParentRect();
        }

        public void FitToParentRect()
        {
            if (!inited)
            {
                return;
            }

            var meshFilter = mesh.gameObject.GetComponent<MeshFilter>();
            var minScaleVector = new Vector3(minScale, minScale, minScale);
            // safeMargin is a fraction: 0.1 keeps 90% of the rectangle.
            var safeParentBounds = CurrentMaxBounds() * (1f - safeMargin);
            var meshBounds = IsObjectRotating ? GetRotatingObjectBounds(meshFilter) : mesh.bounds.size;

            // Each mesh dimension is raised to at least 1, which avoids dividing by zero for a
            // flat mesh. It also means sizes under one world unit are treated as one.
            meshBounds = Vector3.Max(meshBounds, Vector3.one);
            var ratios = new Vector3(safeParentBounds.x / meshBounds.x, safeParentBounds.y / meshBounds.y,
                safeParentBounds.z / meshBounds.z);
            // Only the x and y ratios decide the factor. For example, a 200x100 rectangle and a
            // 50x50 mesh give ratios 4 and 2, so the scale doubles.
            var scaleMinRatio = Math.Min(ratios.x, ratios.y);
            // The factor multiplies the current local scale. Because the measured bounds already
            // include that scale, rerunning on an unchanged, fitted mesh gives a ratio near 1.
            mesh.gameObject.transform.localScale = Vector3.Max(mesh.gameObject.transform.localScale * scaleMinRatio,
                minScaleVector);

            if (CenterObject)
            {
                // The local mesh-bounds center times the new scale is negated, so the visual
                // center moves onto the local origin; rotation is not taken into account.
                var meshCenter = meshFilter.mesh.bounds.center;
                var meshCurrentScale = mesh.gameObject.transform.localScale;
                mesh.gameObject.transform.localPosition = new Vector3(-meshCenter.x * meshCurrentScale.x,
                    -meshCenter.y * meshCurrentScale.y, -meshCenter.z * meshCurrentScale.z);
            }
        }

        private Vector3 GetRotatingObjectBounds(MeshFilter meshFilter)
        {
            // Samples 12 rotations 30 degrees apart about the up axis and keeps the world-space
            // box that covers every vertex at every angle, so the fit holds while the object
            // spins.
            var rotationStep = 30;
            var min = Vector3.one * float.MaxValue;
            var max = Vector3.one * float.MinValue;

            for (var index = 0; index < 360; index += rotationStep)
            {
                var matrix = Matrix4x4.TRS(Vector3.zero, UnityEngine.Quaternion.AngleAxis(index, Vector3.up),
                    Vector3.one);
                foreach (var vertex in meshFilter.mesh.vertices)
                {
                    min = Vector3.Min(mesh.transform.TransformPoint(matrix * vertex), min);
                    max = Vector3.Max(mesh.transform.TransformPoint(matrix * vertex), max);
                }
            }

            return max - min;
        }

        private Vector3 CurrentMaxBounds()
        {
            var parentRectCorners = new Vector3[4];
            // Takes the min and max of the four world corners, so the size follows the canvas
            // scale.
            parentRectTransform.GetWorldCorners(parentRectCorners);
            var min = Vector3.one * float.MaxValue;
            var max = Vector3.one * float.MinValue;
            foreach (var corner in parentRectCorners)
            {
                min = Vector3.Min(min, corner);
                max = Vector3.Max(max, corner);
            }

            return max - min;
        }
    }
}
