using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// Disposes what it was given when its game object is destroyed.
    /// </summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        private readonly List<IDisposable> disposablesOnDestroy = new List<IDisposable>();
        private bool calledDestroy;

        /// <summary>
        /// Once the object is destroyed, a disposable added later is disposed at once.
        /// </summary>
        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (calledDestroy)
            {
                disposable.Dispose();
                return;
            }
            disposablesOnDestroy.Add(disposable);
        }

        private void OnDestroy()
        {
            if (calledDestroy)
            {
                return;
            }
            calledDestroy = true;
            foreach (var disposable in disposablesOnDestroy)
            {
                disposable.Dispose();
            }
            disposablesOnDestroy.Clear();
        }
    }
}
