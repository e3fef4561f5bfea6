/*
 * Holds a default capacity and a maximum reusable capacity; the constructor leaves the internal
 * Type field unset.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Drarorel.Runtime
{
    public sealed class CapactitySettings
    {
        internal Type Type;
        internal int Default;
        internal int MaxReusable;

        public CapactitySettings(int defaultCapacity, int maxReusableCapacity)
        {
            this.Default = defaultCapacity;
            this.MaxReusable = maxReusableCapacity;
        }
    }
}
