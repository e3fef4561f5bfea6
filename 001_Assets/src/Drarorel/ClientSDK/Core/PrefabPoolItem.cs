/*
 * Component holding a pool flag and a prefab Transform reference.
 */
using UnityEngine;

namespace Drarorel.ClientSDK.Core
{
    public class PrefabPoolItem : MonoBehaviour
    {
        public bool           IsInPool         = false;
        public Transform      PrefabReference;
    }
}
