/*
 * Marks a disposable cache whose contents can be written out through Store.
 */
using System;

namespace Drarorel.Caching
{
    public interface IPersistedCache : ICache, IDisposable
    {
        void Store();
    }
}
