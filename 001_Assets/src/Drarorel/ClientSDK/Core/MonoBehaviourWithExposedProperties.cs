/*
 * MonoBehaviour base class that adds no members of its own.
 */
using UnityEngine;

namespace Drarorel.ClientSDK.Core
{
    public class MonoBehaviourWithExposedProperties : MonoBehaviour
    {
    }
}
