using UnityEngine;
using System;

/// <summary>
/// This class created to redispatch Unity's animation events to animating system. 
/// </summary>
public class AnimRedispatcher : MonoBehaviour
{
    public event Action<int> OnAnimComplete;
    public event Action<int> OnAnimEvent;

    /// <summary>
    /// Called from animation events; the int is passed through unchanged to subscribers, and
    /// nothing happens without one.
    /// </summary>
    public void OnComplete(int val)
    {
        if (OnAnimComplete != null)
        {
            OnAnimComplete(val);
        }
    }

    public void OnEvent(int val)
    {
        if (OnAnimEvent != null)
        {
            OnAnimEvent(val);
        }
    }
}
