/*
 * Shows or hides a two-point line renderer and lays it across the cue ball position, running from
 * a point behind the ball to a given end point.
 */
using UnityEngine;

namespace Assets.Scripts.Pool.View.Aiming
{
    public class PowerArrow : MonoBehaviour
    {
        [SerializeField]
        private LineRenderer powerLineRenderer;

        /// <summary>
        /// Use this for initialization
        /// </summary>
        private void Start()
        {

        }

        /// <summary>
        /// Update is called once per frame
        /// </summary>
        void Update()
        {

        }

        public void SetEnabled(bool enabled)
        {
            powerLineRenderer.enabled = enabled;
        }

        /// <summary>
        /// The start point is mirrored behind the ball at 0.75 of the ball-to-end gap. For example,
        /// ball (0,0,0) and end (4,0,0) give start (-3,0,0).
        /// </summary>
        public void DrawPower(Vector3 cueBallPosition, Vector3 end)
        {
            powerLineRenderer.enabled = true;
            Vector3 referencePoint = cueBallPosition;
            Vector3 difference = (referencePoint - end);
            Vector3 start = cueBallPosition + difference * 0.75f;

            powerLineRenderer.SetPosition(0, start);
            powerLineRenderer.SetPosition(1, end);
        }
    }
}
