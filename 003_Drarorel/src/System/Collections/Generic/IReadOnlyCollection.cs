#if NET_3_5
#pragma warning disable 1734

using System.Collections;

namespace System.Collections.Generic
{
    public interface IReadOnlyCollection<T> : IEnumerable<T>, IEnumerable
    {
        int Count { get; }
    }
}
#endif
