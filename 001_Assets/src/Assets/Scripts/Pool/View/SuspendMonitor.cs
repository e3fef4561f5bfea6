/*
 * Turns focus changes into ApplicationPauseCmd entries on the pool command queue, marking the app
 * paused when focus is lost.
 */
using UnityEngine;

using Assets.Scripts.Pool.Controller.Suspend;
using Assets.Scripts.Pool.View;



namespace Assets.Scripts.Pool.View
{
    public class SuspendMonitor : MonoBehaviorDrarorel
    {
        void OnApplicationPause(bool isPaused)
        {
        }


        void OnApplicationFocus(bool isFocused)
        {
            Pool.CmdQueue.Add(new ApplicationPauseCmd(!isFocused));
        }

    }
}
