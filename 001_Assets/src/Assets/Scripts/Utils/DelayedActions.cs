/*
 * Runs a callback once after a delay by starting a coroutine on a shared coroutine manager, which
 * returns the Coroutine handle.
 */
using System;
using Drarorel.ClientSDK.Core;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    internal class DelayedActions
    {
        public static Coroutine WaitFor(float secs, Action callBack)
        {
            return CoroutineManager.Instance.RunCoroutine(WaitingFor(secs, callBack), null);
        }

        static System.Collections.IEnumerator WaitingFor(float secs, Action callBack)
        {
            yield return new WaitForSeconds(secs);

            // An exception from the callback is logged with its type name and swallowed, so it
            // does not escape the coroutine.
            try
            {
                callBack();
            }
            catch (Exception ex)
            {
                Drarorel.Diagnostics.Logger.WriteError(ex, "DelayedActions.WaitingFor",
                    "Error when finishing WaitingFor coroutine: " + ex.GetType().Name, null,
                    default(Drarorel.Diagnostics.LogOutputFlags), null);
            }
        }
    }
}
