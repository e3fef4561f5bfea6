/*
 * Declares IReadOnlyCollection<T> in System.Collections.Generic: an enumerable with a Count.
 */
using System.Collections;

namespace System.Collections.Generic
{
    public interface IReadOnlyCollection<T> : IEnumerable<T>, System.Collections.IEnumerable {
        int Count { get; }
    }
}
