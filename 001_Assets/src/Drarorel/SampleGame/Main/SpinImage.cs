/*
 * Spins the object holding an Image around Z without end: each finished -360 degree tween restarts
 * itself from its completion callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Drarorel.ClientSDK.Core.Tweener;

namespace Drarorel.SampleGame.Main
{
    class SpinImage : MonoBehaviour
    {
        void Start()
        {
            Image img = GetComponent<Image>();
            if(img != null)
            	RotateZ(img.gameObject); 
		}

		void RotateZ(GameObject go)
        {
            TweenerHelper.RotateZ(go, -360.0f, 1000, (o) =>
            {
                RotateZ(go);
            });
        }
    }
}
