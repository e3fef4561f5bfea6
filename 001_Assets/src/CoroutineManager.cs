using System;
using System.Collections;
using UnityEngine;

namespace Drarorel.ClientSDK.Core
{
    /// <summary>
    /// The one MonoBehaviour that runs coroutines for code that is not a MonoBehaviour itself, and
    /// hosts the single helper components that such code needs.
    /// </summary>
    public class CoroutineManager : SingletonMono<CoroutineManager>
    {
        /// <summary>
        /// Starts the routine on this object; onFinished runs after the routine's last step.
        /// </summary>
        public Coroutine RunCoroutine(IEnumerator routine, Action onFinished = null)
        {
            return StartCoroutine(onFinished == null ? routine : RunThenCall(routine, onFinished));
        }

        /// <summary>
        /// Stops a coroutine started by RunCoroutine; a null or finished one is left alone.
        /// </summary>
        public void KillCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// Returns the T on this object, adding it on first use, so every caller shares one.
        /// </summary>
        public T GetSingleComponent<T>() where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        private static IEnumerator RunThenCall(IEnumerator routine, Action onFinished)
        {
            yield return routine;
            onFinished();
        }
    }
}
