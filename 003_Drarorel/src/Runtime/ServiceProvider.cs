/*
 * Static front over one IServiceLocator, taken from ContainerProvider when the class is first
 * used. Given a parent service, Get resolves a service and copies the parent's handler, async
 * callbacks, state, and session and user headers, so the new call shares the parent's context.
 * TryGet may return null and copies only the handler. Release returns an instance to the locator.
 */
namespace Drarorel.Runtime
{
    using Drarorel.Collections;
    using Drarorel.Net;
    using Drarorel.Runtime.Services;
    using System;


    public static class ServiceProvider
    {
        private static readonly IServiceLocator locator = ContainerProvider.Get<IServiceLocator>(true);
        private static bool exists = false;

        internal static Drarorel.Collections.Collection<UnknownItem> GetState() {
            var lc = locator as ServiceLocator;
            return lc.GetState();
        }

        internal static void Clear() {
        }

        internal static bool Exists
        {
            get
            {
                return exists;
            }
        }

        public static T Get<T>(Type type, IServiceHandler handler) where T : class, IService
        {
            T local = locator.Get(type) as T;
            local.Handler = handler;
            return local;
        }

        public static T Get<T>(IService parent = null) where T : class, IService
        {
            T local = locator.Get<T>();
            if (parent != null)
            {
                local.Handler = parent.Handler;
                local.AsyncCallback = parent.AsyncCallback;
                local.AsyncEndCallback = parent.AsyncEndCallback;
                local.AsyncState = parent.AsyncState;
                local.Headers.SessionID = parent.Headers.SessionID;
                local.Headers.UserID = parent.Headers.UserID;
            }
            // The application key is stamped onto every service returned here, with or without a
            // parent.
            if (ApplicationManager.Key != null)
            {
                local.Headers.GameKey = ApplicationManager.Key;
            }
            return local;
        }

        public static T TryGet<T>(IService parent = null) where T : class, IService
        {
            T local = locator.TryResolve<T>();
            // Only the handler is inherited here, not the callbacks, state or session headers that
            // Get copies.
            if ((local != null) && (parent != null))
            {
                local.Handler = parent.Handler;
            }
            return local;
        }

        public static void Release<T>(T instance) where T : class, IService
        {
            locator.Release<T>(instance);
        }
    }
}
