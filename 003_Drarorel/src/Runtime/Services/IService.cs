/*
 * Pooled, disposable service client with a name, headers, parameters and an attached
 * IServiceHandler. A per-instance ServerSelector picks the IServer. SetExecutionMode switches
 * between synchronous and asynchronous calls, and the AsyncCallback, AsyncState and
 * AsyncEndCallback members hold the asynchronous call data.
 */
using Drarorel.Collections;
using Drarorel.Net;
using Drarorel.Serialization;
using System;

namespace Drarorel.Runtime.Services
{
    public interface IService : IDisposable, IPoolable
    {
        string Name { get; }

        /// <summary>
        /// Server selector for this request instance (null if default selector)
        /// </summary>
        Func<IService, IServer> ServerSelector { get; set; }

        HeaderTable Headers { get; }
        CustomTable Parameters { get; }
        IServiceHandler Handler { get; set; }

        AsyncCallback AsyncCallback { get; set; }
        AsyncState AsyncState { get; set; }
        Func<IAsyncResult, object> AsyncEndCallback { get; set; }

        void SetExecutionMode(bool synchronous);

        /// <summary>
        /// The new() constraint lets an implementation construct T before filling it from the
        /// response.
        /// </summary>
        T Invoke<T>(string serviceMethod, CompletionHandler<T> completionHandler,
            params object[] parameters) where T : ISerializable, new();

        void OnRequest();
    }
}
