/*
 * Describes how to produce an instance: its Type, its CreationMode and its KeapAlive TimeSpan.
 */
using System;

namespace Drarorel.Runtime
{
    public interface IInstanceContext
    {
        Type Type { get; }
        CreationMode Mode { get; }
        TimeSpan KeapAlive { get; }
    }
}
