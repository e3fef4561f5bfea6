/*
 * Gives subclasses one helper that clones a prefab, optionally attaches it under a parent, and
 * returns the clone's component of type T.
 */
using UnityEngine;

using Assets.Scripts.Pool;

namespace Assets.Scripts.Common.View
{
    public class BaseUIManager
    {
        public BaseUIManager() { }

        protected T Instantiate<T>(GameObject prefab, GameObject parent = null)
            where T : MonoBehaviorDrarorel
        {
            GameObject item = (GameObject)Object.Instantiate(prefab);
            if (parent != null)
            {
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // the new parent.
                item.transform.SetParent(parent.transform, false);
            }

            return item.GetComponent<T>();
        }
    }
}
