/*
 * Poolable named service with headers, parameters, a handler and a ServerSelector that picks its
 * IServer; Invoke calls a named method with parameters and reports through a CompletionHandler.
 */
using Drarorel.Collections;
using Drarorel.Net;
using Drarorel.Runtime.Models;
using Drarorel.Serialization;
using Drarorel.Utilities;
using System;

namespace Drarorel.Runtime.Services {
    public interface IService : IPoolable {
        String                  Name { get; }            
        Func<IService, IServer> ServerSelector { get; set; }
        HeaderTable             Headers { get; }
        CustomTable             Parameters { get; }
        IServiceHandler         Handler { get; set; }

        void SetExecutionMode(bool synchronous);
        /// <summary>
        /// T must be serializable and have a parameterless constructor, which also meets
        /// CompletionHandler's ISerializable constraint.
        /// </summary>
        T Invoke<T>(string serviceMethod, CompletionHandler<T> completionHandler, params object[] parameters) where T : ISerializable, new();

        void OnRequest();        
    }
}
