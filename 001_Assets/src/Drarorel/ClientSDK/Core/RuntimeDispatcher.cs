/*
 * Keeps a MonoDispatcher component on the CoroutineManager singleton's GameObject and exposes its
 * Dispatcher. The component creates the Dispatcher in Awake and calls Dispatch on it once per
 * frame in Update. Work handed to the Dispatcher is therefore processed from Unity's frame loop.
 */
#region usings

using Drarorel.ClientSDK.Core;
using UnityEngine;

#endregion

namespace Drarorel.ClientSDK.Core
{
    public class RuntimeDispatcher : Singleton<RuntimeDispatcher>
    {
		public Dispatcher Dispatcher {
			get { return monoDispatcher.dispatcher; }
		}

        private MonoDispatcher monoDispatcher;

        public RuntimeDispatcher()
		{
			// On an active GameObject, AddComponent runs Awake right away, so the Dispatcher
			// exists before the getter is first read.
			monoDispatcher = SingletonMono<CoroutineManager>.Instance.gameObject.AddComponent<MonoDispatcher>();
        }

        //------------------------------------------------------------------------------------------
        // Dispatcher component, spawned on demand
        private class MonoDispatcher : MonoBehaviour
        {
            public Dispatcher dispatcher;

            private void Awake()
            {
                dispatcher = new Dispatcher();
            }

            private void Update()
            {
                dispatcher.Dispatch();
            }
        }
    }
}
