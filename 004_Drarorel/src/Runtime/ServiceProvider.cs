/*
 * A static entry point for resolving services from one shared IServiceLocator. The locator is
 * taken from ContainerProvider, or newly registered there, when the class initializes. Get and
 * TryGet resolve a service by type, and then Fill copies the handler and session ID from a parent
 * service and runs the optional fill hook. Release passes a service back to the locator.
 */
using Drarorel.Collections;
using Drarorel.Net;
using Drarorel.Runtime.Models;
using Drarorel.Runtime.Services;
using Drarorel.Utilities;
using System;

namespace Drarorel.Runtime
{
    public static class ServiceProvider
    {
        static readonly IServiceLocator locator = ContainerProvider.Get<IServiceLocator>(true) ?? ContainerProvider.Register<ServiceLocator>(new ServiceLocator());

        static Action<IService, IService> fillHandler;

        internal static Collection<UnknownItem> GetState() {
            var sl = locator as ServiceLocator;

            return sl.GetState();
        }

        internal static void Clear() {

        }

        /// <summary>
        /// Resolves by the runtime type given rather than by T, and sets the handler directly
        /// without Fill, so no parent data is copied.
        /// </summary>
        public static T Get<T>(Type type, IServiceHandler handler) where T : class, IService {
            var v = locator.Get(type) as T;

            v.Handler = handler;

            return v;
        }


        public static T Get<T>(IService parent = null) where T : class, IService {
            var v = locator.Get<T>();

            Fill(v, parent);

            return v;
        }


        /// <summary>
        /// An unregistered T gives null, which Fill ignores and the caller receives.
        /// </summary>
        public static T TryGet<T>(IService parent = null) where T : class, IService {
            var v = locator.TryGet<T>();

            Fill(v, parent);

            return v;
        }


        public static void Release<T>(T instance) where T : class, IService {
            locator.Release(instance);
        }

        private static void Fill(IService s, IService parent) {
            if(s == null)
                return;

            // A child service takes the parent's handler and session ID. With no parent, only the
            // hook runs.
            if(parent != null) {
                s.Handler = parent.Handler;

                s.Headers.SessionID = parent.Headers.SessionID;
            }


            if(fillHandler != null)
                fillHandler(s, parent);
        }
    }
}
