/*
 * An internal ConcurrentDictionary name over SyncDictionary, inheriting all its behavior.
 */
namespace System.Collections.Concurrent {
    using Drarorel.Collections;

    class ConcurrentDictionary<TK,TV> : SyncDictionary<TK,TV> {
        
        public ConcurrentDictionary() { 
        }

    }
}
