/*
 * Relays an animation-complete signal to subscribers of OnAnimationComplete; the null check lets
 * it run with no subscribers.
 */
using UnityEngine;
using System;

public class ConsumeCuePopUpAnimHandler : MonoBehaviour 
{
    public event Action OnAnimationComplete;

    public void HandleAnimComplete()
    {
        if (OnAnimationComplete != null)
        {
            OnAnimationComplete();
        }
    }
}
