/*
 * Serializable task that reports whether it is scheduled and runs through Perform.
 */
using Drarorel.Serialization;

namespace Drarorel.Runtime.Tasks {
    public interface IAsyncTask : ISerializable { 
        bool IsScheduled();
        void Perform();
    }
}
