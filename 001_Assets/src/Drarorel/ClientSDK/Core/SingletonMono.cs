/*
 * Gives each MonoBehaviour type T one shared instance. On first access it finds the instance in
 * the scene, or creates one on a new GameObject that persists across scene loads. Lookup runs
 * under a lock. After a successful lookup, the cached instance is returned without searching
 * again. Once OnDestroy of a component deriving from SingletonMono<T> sets T's quitting flag,
 * Instance no longer finds or creates anything and returns whatever is cached.
 */
using System;
using Drarorel.Diagnostics;
using UnityEngine;

namespace Drarorel.ClientSDK.Core
{
    public class SingletonMono<T> : MonoBehaviour
        where T : MonoBehaviour
    {
        /// <summary>
        /// Static fields exist once per closed generic type, so each T has its own instance, flag
        /// and lock.
        /// </summary>
        private static T _instance = null;
        private static bool _instanceInitilized = false;

        private static System.Object _lock = new System.Object();

        //True, when OnDestroy was called. use this, to avoid Parallel execution, if Destroy didn't complete yet.
        private static bool applicationIsQuitting = false;

        public static bool IsInstanced
        {
            get { return _instance != null; }
        }

        public static T Instance
        {
            get
            {
                // From here on nothing is recreated. The cached reference is returned even if it
                // is null or points to a destroyed object.
                if (applicationIsQuitting)
                {
                    Logger.WriteWarning("Singleton", " Instance '" + typeof(T) + "' already destroyed" +
                                                     " on application quit." +
                                                     " Won't create again.");

                    return _instance;
                }

                // Try too save the Singleton against concurrency access.
                lock (_lock)
                {
                    // The flag becomes true only with a non-null instance, so a failed find or
                    // create is tried again on the next access.
                    if (!_instanceInitilized)
                    {
                        try
                        {
                            // Find instance, if existing...
                            _instance = (T)FindObjectOfType(typeof(T));
                            // The flag is set before the duplicate check, so when duplicates exist
                            // the found one is cached and later accesses skip this check.
                            _instanceInitilized = _instance != null;

                            if (FindObjectsOfType(typeof(T)).Length > 1)
                            {
                                Logger.WriteError("Singleton",
                                    " Something went really wrong " +
                                    " - there should never be more than 1 singleton!" +
                                    " Reopenning the scene might fix it.");
                                // This path returns the instance that was found without creating
                                // anything. Because the flag is already set, the duplicate error
                                // is logged only once.
                                return _instance;
                            }

                            if (_instance == null)
                            {
                                //If non existing, create...
                                GameObject singleton = new GameObject();
                                singleton.name = "(singleton) " + typeof(T);

                                DontDestroyOnLoad(singleton);

                                _instance = singleton.AddComponent(typeof(T)) as T;
                                _instanceInitilized = _instance != null;
                            }
                            else
                            {
                                // Don't DontDestroyOnLoad a manually added Singleton
                                Logger.WriteTrace("SingletonMono",
                                    " Using instance already created: " +
                                    _instance.gameObject.name);
                            }
                        }
                        catch (System.Exception e)
                        {
                            // The exception is logged and swallowed. The caller gets whatever
                            // _instance holds, possibly null, and the next access tries again if
                            // the flag is still false.
                            Logger.WriteDebug("SingletonMono", "singleton init failed: "  + e.Message);
                        }
                    }

                    // Later accesses still take the lock, but they skip the search.
                    return _instance;
                }
            }
        }

        /// OnDestroy is called, when the object's parent is removed
        /// from scene.
        public virtual void OnDestroy()
        {
            // This runs on any destruction of the component, not only at quit. After it, Instance
            // never searches for or recreates T.
            applicationIsQuitting = true;
        }

        private void Awake()
        {            
            SingletonMonoInit();
        }

        protected virtual void SingletonMonoInit()
        {
        }
    }
}
