/*
 * Instantiates a prefab, optionally parents it while keeping its local transform, and returns its
 * T component, or null if it has none.
 */
using UnityEngine;

public class UIManagerBase
{
    protected T Instantiate<T>(GameObject prefab, GameObject parent = null) where T : MonoBehaviorDrarorel
    {
        var item = GameObject.Instantiate(prefab) as GameObject;
        if (parent != null)
        {
            item.transform.SetParent(parent.transform, false);
        }
        return item.GetComponent<T>();
    }
}
