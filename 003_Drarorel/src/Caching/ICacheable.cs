/*
 * Lets a cached value report expiry, either from a last access and interval or on its own.
 */
using System;

namespace Drarorel.Caching
{
    public interface ICacheable
    {
        bool IsExpired(DateTime lastAccessTime, TimeSpan expireInterval);

        bool IsExpired();
    }
}
