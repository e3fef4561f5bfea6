using System;
using System.Collections.Generic;

namespace Drarorel.Collections
{
    /// <summary>
    /// The framework's list: a ReadOnlyCollection that callers fill and change. Empty is one
    /// shared instance handed out as a default; do not add to it.
    /// </summary>
    [Serializable]
    public class Collection<T> : ReadOnlyCollection<T>
    {
        public static readonly Collection<T> Empty = new Collection<T>();

        public Collection() { }
        public Collection(int capacity) : base(capacity) { }
        public Collection(IEnumerable<T> items) : base(items) { }
    }
}
