/*
 * Contracts for a named heap queue that reports its count and capacity, processes a batch of
 * entries through a list passed by reference, calls single entries and lists its priorities. It
 * also defines the entry shape: a comparable priority, a cancel flag and a settable heap position.
 */
using System;
using System.Collections.Generic;
using Drarorel.Runtime.Tasks;

namespace Drarorel.Collections
{
    public enum HeapPriorityTypes : byte
    {
        Milliseconds,
        Seconds
    }

    public interface IHeapQueue
    {
        string Name { get; }

        int Count { get; }

        int Capacity { get; }

        void OnProcess(ref List<object> entries);

        void Call(object entry);

        List<long> GetPriorities();
    }

    public interface IHeapEntry<out TPriority>
        where TPriority : IComparable<TPriority>, IEquatable<TPriority>
    {
        TPriority Priority { get; }

        bool Canceled { get; }

        int Position { get; set; }
    }
}
