using System;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Ties the disposable to the component's game object: it is disposed when the object is
        /// destroyed, or at once if the object is already gone.
        /// </summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }

            var gameObject = gameObjectComponent.gameObject;
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            }
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }
    }
}
