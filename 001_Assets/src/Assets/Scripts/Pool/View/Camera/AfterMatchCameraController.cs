/*
 * Tweens the main camera over one second to the preset named "AfterMatch" once the component
 * starts.
 */
using UnityEngine;

namespace Assets.Scripts.Pool.View.Camera
{
    public class AfterMatchCameraController : BaseCameraController
    {
        private GameObject afterMatchCameraParent;
        private UnityEngine.Camera afterMatchCamera;

        private void Start()
        {
            MoveAndRotateCamera("AfterMatch", 1);
        }
    }
}
