/*
 * A public ConcurrentQueue name over SyncQueue; both constructors pass straight to the base.
 */
namespace System.Collections.Concurrent {
    
    using System.Collections.Generic;

    using Drarorel.Collections;

    public class ConcurrentQueue<T> :  SyncQueue<T> {

        public ConcurrentQueue() : base() {
        }

        public ConcurrentQueue(IEnumerable<T> collection) : base(collection) {
        }

    }
}
