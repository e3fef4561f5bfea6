/*
 * Describes how an instance of Type is created, by CreationMode, and its KeapAlive time span.
 */
using System;

namespace Drarorel.Runtime.Instances {
    public interface IInstanceContext {
        Type Type { get; }
        CreationMode Mode { get; }
        TimeSpan KeapAlive { get; }
    }
}
