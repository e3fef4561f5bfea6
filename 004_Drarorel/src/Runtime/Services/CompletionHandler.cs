/*
 * Callback receiving CompletionArgs for a serializable result type T.
 */
using Drarorel.Runtime;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Services {
    public delegate void CompletionHandler<T>(CompletionArgs<T> args) where T : ISerializable;
}
