/*
 * Pairs a heap queue with one of its entries as a single read-only value.
 */
namespace Drarorel.Threading
{
    using System.Collections;
    using Collections;

    internal struct EntryArgs
    {
        public readonly IHeapQueue Queue;
        public readonly object Entry;

        public EntryArgs(IHeapQueue queue, object entry)
        {
            this.Queue = queue;
            this.Entry = entry;
        }
    }
}
