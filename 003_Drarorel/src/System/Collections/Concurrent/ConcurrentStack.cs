/*
 * A public ConcurrentStack name whose behavior all comes from SyncStack.
 */
namespace System.Collections.Concurrent {
    
    using Drarorel.Collections;

    public class ConcurrentStack<T> : SyncStack<T> {

        public ConcurrentStack()
            : base() {
        }
    }
}
