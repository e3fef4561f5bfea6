/*
 * Keeps entries ordered by priority in an interval heap, where each array cell holds a low slot
 * (First) and a high slot (Last), and hands out the entries whose priority has been reached.
 * Insert, Remove and Clear only add requests to a concurrent queue. OnProcess applies those
 * requests in arrival order and then pops every entry at or below the current expiry value into
 * the caller's list. Every stored entry's Position records its slot (2*cell for First, 2*cell+1
 * for Last); UpdateFirst and UpdateLast keep it current so removal can find an entry without
 * searching. The constructor registers the queue with a scheduler, and Call passes an expired
 * entry to the callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Drarorel.Diagnostics;
using Drarorel.Runtime;
using Drarorel.Serialization;
using Drarorel.Serialization.Json;
using Drarorel.Threading;
using Drarorel.Utilities;

namespace Drarorel.Collections
{
    /// <summary>
    /// Each cell's First is the minimum and its Last the maximum of its subtree. The Firsts form a
    /// min-heap and the Lasts a max-heap over cells, with children of cell c at 2c+1 and 2c+2.
    /// </summary>
    public class HeapQueue<TPriority, TEntry> : IHeapQueue
        where TPriority : IComparable<TPriority>, IEquatable<TPriority>
        where TEntry : class, IHeapEntry<TPriority>
    {
        private readonly string name;
        private readonly Scheduler scheduler;
        private readonly Action<TEntry> callback;

        /// <summary>
        /// Pending insert, remove and clear requests; they touch the heap only when OnProcess
        /// drains them.
        /// </summary>
        private readonly ConcurrentQueue<EntryArgs> queue;
        private readonly IComparer<TPriority> comparer;
        private readonly HeapPriorityTypes heapPriority;

        /// <summary>
        /// Cells of two slots each; the occupied slot positions are exactly 0..size-1, so the final
        /// element is Last of cell (size-1)/2 when size is even and First of that cell when size is
        /// odd.
        /// </summary>
        private Interval[] heap;
        /// <summary>
        /// Number of entries, not cells; for example size 5 fills cells 0 and 1 and only First of
        /// cell 2.
        /// </summary>
        private int size;

        private readonly Func<TPriority> intervalHandler;
        /// <summary>
        /// Time taken by the most recent OnProcess call, reported by ToString.
        /// </summary>
        private TimeSpan duration;

        /// <summary>
        /// Expiry threshold computed by the latest OnProcess call; entries at or below it are due.
        /// </summary>
        private TPriority expiredPriority;

        public HeapQueue(string name, Action<TEntry> callback, Func<TPriority> intervalHandler, Scheduler scheduler, IComparer<TPriority> comparer, HeapPriorityTypes heapPriority, int capacity = 1024)
        {
            if (callback == null) throw new ArgumentNullException("callback");

            // Only Int32 and Int64 are accepted because priorities are converted to long and,
            // without an interval handler, compared with DateTime ticks.
            if ((typeof(TPriority) != typeof(long)) && (typeof(TPriority) != typeof(int))) throw new NotSupportedException("Not supported type of TPriority!");

            if ((typeof(TPriority) == typeof(int)) && (intervalHandler == null)) throw new ArgumentNullException("intervalHandler", "For Int32 type of TPriority must be defined!");

            // Rounds the requested capacity up to a power of two for the cell count, e.g. 1000
            // becomes 1024 cells, which hold 2048 entries.
            var startCapacity = 1;
            while (startCapacity < capacity) startCapacity <<= 1;

            this.name = name;
            this.callback = callback;

            this.queue = new ConcurrentQueue<EntryArgs>();
            this.heapPriority = heapPriority;
            this.comparer = comparer ?? Comparer<TPriority>.Default;
            this.heap = new Interval[startCapacity];
            this.size = 0;

            this.intervalHandler = intervalHandler;
            if (this.intervalHandler != null) this.intervalHandler();

            this.scheduler = (scheduler == null) ? Scheduler.Default : scheduler;
            this.scheduler.Register(this);
        }

        public string Name
        {
            get { return name; }
        }

        public int Count
        {
            get { return size; }
        }

        /// <summary>
        /// Counts entries, two per cell, so it is twice the array length.
        /// </summary>
        public int Capacity
        {
            get { return heap.Length * 2; }
        }

        public bool IsEmpty
        {
            get { return size == 0; }
        }
        
        public TPriority Peak
        {
            // The root's First is the smallest priority; default is returned when the heap is
            // empty.
            get { return size == 0 ? default(TPriority) : heap[0].First; }
        }

        private TimeSpan PeakExpire
        {
            get
            {
                // Distance between the smallest priority and the last expiry threshold, read as
                // milliseconds or seconds according to heapPriority; for example 1500 - 1000 gives
                // 500 ms.
                var priority = IsEmpty ? 0 : Convert.ToInt64(Peak) - Convert.ToInt64(expiredPriority);
                return heapPriority == HeapPriorityTypes.TickInMilliseconds ? TimeSpan.FromMilliseconds(priority) : TimeSpan.FromSeconds(priority);
            }
        }

        public void Insert(TEntry entry)
        {
            queue.Enqueue(new EntryArgs(Actions.Insert, entry));
        }

        public void Remove(TEntry entry)
        {
            queue.Enqueue(new EntryArgs(Actions.Remove, entry));
        }

        public Collection<long> GetPriorities()
        {
            var priorities = new Collection<long>(size);

            // Yields the priorities in storage order, not sorted order.
            var enummerator = GetEnumerator();
            while (enummerator.MoveNext()) priorities.Add(Convert.ToInt64(enummerator.Current));
            
            return priorities;
        }

        public IEnumerator<TPriority> GetEnumerator()
        {
            // Slot index i maps to cell i>>1, even indexes to First and odd ones to Last; for
            // example i = 3 reads heap[1].Last.
            for (var i = 0; i < size; i++) yield return (i % 2 == 0) ? heap[i >> 1].First : heap[i >> 1].Last;
        }

        void IHeapQueue.OnProcess(ref Collection<object> expired)
        {
            var startTime = DateTime.UtcNow;

            EntryArgs eventArgs;
            // Requests are applied in the order they were queued, so a Remove queued after an
            // Insert of the same entry finds it already placed.
            while (queue.TryDequeue(out eventArgs))
            {
                var action = eventArgs.Action;
                switch (action)
                {
                    case Actions.Insert:
                        // An entry canceled before its insert is applied never enters the heap.
                        if (eventArgs.Entry.Canceled) continue;
                        this.InsertEntry(eventArgs.Entry.Priority, eventArgs.Entry);
                        break;
                    case Actions.Remove:
                        this.DeleteEntry(eventArgs.Entry);
                        break;
                    case Actions.Clear:
                        // Zeroing the array and size discards every entry at once without
                        // rebalancing.
                        Array.Clear(this.heap, 0, this.heap.Length);
                        this.size = 0;
                        break;
                }
            }

            // Without an interval handler the threshold is the current UTC tick count, which
            // matches only the Int64 priority type.
            this.expiredPriority = (this.intervalHandler == null) ? (TPriority)(object)DateTime.UtcNow.Ticks : this.intervalHandler();
            while ((this.size > 0) && (this.Peak.CompareTo(this.expiredPriority) <= 0)) // peak <= expired
            {
                TEntry entry;
                // The popped slot holds the priority the entry had when inserted, while
                // entry.Priority is read again below and may have changed since.
                this.DeleteMin(out entry);

                var priority = entry.Priority;
                // Entries with a non-positive current priority or a canceled flag are dropped: not
                // reinserted and not reported.
                if ((priority.CompareTo(default(TPriority)) <= 0) || entry.Canceled) // invalid interval || canceled
                {

                }
                else if (priority.CompareTo(this.expiredPriority) > 0) // peak > expired
                {
                    this.InsertEntry(priority, entry);
                }
                else
                {
                    expired.Add(entry);
                }
            }

            var endTime = DateTime.UtcNow;
            duration = endTime.Subtract(startTime);
        }

        void IHeapQueue.Call(object entry)
        {
            // The cast gives null when the object is not a TEntry, and the callback receives that
            // null.
            callback(entry as TEntry);
        }

        public void InsertEntry(TPriority ep, TEntry ev)
        {
            // Priorities at or below default, such as 0 or negatives, are silently rejected.
            if (ep.CompareTo(default(TPriority)) <= 0) return;
            if (size == 0)
            {
                size = 1;
                UpdateFirst(0, ep, ev);
                return;
            }

            // The array is full when every slot of every cell is taken; doubling it keeps the cell
            // count a power of two.
            if (size == 2 * heap.Length)
            {
                Array.Resize(ref heap, heap.Length * 2);
            }

            // With an even size the new entry opens a fresh cell whose parent is ((cell+1)/2)-1;
            // for example size 4 opens cell 2 with parent 0.
            if (size % 2 == 0)
            { // min cell
                var cell = size / 2;
                var node = ((cell + 1) / 2) - 1;
                var max = heap[node].Last;
                // check against max value
                if (comparer.Compare(ep, max) > 0)
                {
                    UpdateFirst(cell, max, heap[node].LastEntry);
                    UpdateLast(node, ep, ev);
                    BubbleUpMax(node);
                }
                else
                {
                    UpdateFirst(cell, ep, ev);
                    if (comparer.Compare(ep, heap[node].First) < 0)
                    {
                        BubbleUpMin(cell);
                    }
                }
            }
            else
            {
                // With an odd size the last cell has only a First, and the new entry completes
                // that cell; for example size 3 fills cell 1.
                var cell = size / 2;
                var min = heap[cell].First;
                // The smaller of the pair must sit in First, so the existing value moves to Last
                // when the new one is lower.
                if (comparer.Compare(ep, min) < 0)
                {
                    UpdateLast(cell, min, heap[cell].FirstEntry);
                    UpdateFirst(cell, ep, ev);
                    BubbleUpMin(cell);
                }
                else
                {
                    UpdateLast(cell, ep, ev);
                    BubbleUpMax(cell);
                }
            }
            size++;
        }

        private void DeleteEntry(TEntry ev)
        {
            int cell;
            bool isfirst;
            var heapEntry = CheckEntry(ev, out cell, out isfirst);
            if (heapEntry == null) return;

            // Marks the entry as no longer stored before the slots are rearranged.
            heapEntry.Position = -1;

            var lastcell = (size - 1) / 2;

            // Removing from the last cell needs no sifting, because that cell has no children.
            if (cell == lastcell)
            {
                // last entry to be deleted in this cell
                if (isfirst)
                {
                    if (size % 2 == 0)
                    {
                        // delete the first item of interval, and replace
                        // it with the last one
                        TEntry last;
                        var lv = heap[cell].GetLast(out last);
                        UpdateFirst(cell, lv, last);
                        heap[cell].UpdateLast(default(TPriority), null, 0);
                    }
                    else
                    {
                        // the heap size become odd, so we need to keep
                        // the last singleton
                        heap[cell].UpdateFirst(default(TPriority), null, 0);
                    }
                }
                else
                {
                    heap[cell].UpdateLast(default(TPriority), null, 0);
                }
                size--;
            }
            else
            {
                if (isfirst)
                {
                    // The final element (position size-1) fills the hole, then size shrinks before
                    // re-heapifying so the vacated slot is no longer treated as occupied.
                    if (size % 2 == 0)
                    {
                        TEntry last;
                        var lv = heap[lastcell].GetLast(out last);
                        UpdateFirst(cell, lv, last);
                        heap[lastcell].UpdateLast(default(TPriority), null, 0);
                    }
                    else
                    {
                        TEntry first;
                        var lv = heap[lastcell].GetFirst(out first);
                        UpdateFirst(cell, lv, first);
                        heap[lastcell].UpdateFirst(default(TPriority), null, 0);
                    }
                    size--;
                    // HeapifyMin reports whether the moved value was larger than the cell's Last
                    // and was swapped into it; it then may exceed ancestors' maxima, otherwise it
                    // may undercut ancestors' minima.
                    if (HeapifyMin(cell))
                    {
                        BubbleUpMax(cell);
                    }
                    else
                    {
                        BubbleUpMin(cell);
                    }
                }
                else
                {
                    if (size % 2 == 0)
                    {
                        TEntry last;
                        var lv = heap[lastcell].GetLast(out last);
                        UpdateLast(cell, lv, last);
                        heap[lastcell].UpdateLast(default(TPriority), null, 0);
                    }
                    else
                    {
                        TEntry first;
                        var lv = heap[lastcell].GetFirst(out first);
                        UpdateLast(cell, lv, first);
                        heap[lastcell].UpdateFirst(default(TPriority), null, 0);
                    }
                    size--;
                    // This mirrors the First case: a value swapped down into First may need to
                    // rise through the min chain, otherwise through the max chain.
                    if (HeapifyMax(cell))
                    {
                        BubbleUpMin(cell);
                    }
                    else
                    {
                        BubbleUpMax(cell);
                    }
                }
            }
        }

        private void SwapFirstWithLast(int cell1, int cell2)
        {
            // sawp First from cell1 and Last from cell 2
            TEntry vcell1;
            TEntry vcell2;
            var pcell1 = heap[cell1].GetFirst(out vcell1);
            UpdateFirst(cell1, heap[cell2].GetLast(out vcell2), vcell2);
            UpdateLast(cell2, pcell1, vcell1);
        }

        private void SwapLastWithLast(int cell1, int cell2)
        {
            // sawp Last from cell 1 with Last from cell2
            TEntry vcell1;
            TEntry vcell2;
            var pcell1 = heap[cell2].GetLast(out vcell1);
            UpdateLast(cell2, heap[cell1].GetLast(out vcell2), vcell2);
            UpdateLast(cell1, pcell1, vcell1);
        }

        private void SwapFirstWithFirst(int cell1, int cell2)
        {
            // swap First from cell1 with First from cell 2
            TEntry vcell1;
            TEntry vcell2;
            var pcell1 = heap[cell2].GetFirst(out vcell1);
            UpdateFirst(cell2, heap[cell1].GetFirst(out vcell2), vcell2);
            UpdateFirst(cell1, pcell1, vcell1);
        }

        private bool HeapifyMin(int cell)
        {
            var exchange = false;
            // fix cell disorder
            if (2 * cell + 1 < size)
            {
                if (comparer.Compare(heap[cell].First, heap[cell].Last) > 0)
                {
                    exchange = true;
                    SwapFirstWithLast(cell, cell);
                }
            }

            // fix heap order property
            var smallest = cell;
            var left = 2 * cell + 1;
            var right = left + 1;
            // A child cell exists when its First position 2*child is below size.
            if (2 * left < size)
            {
                if (comparer.Compare(heap[left].First, heap[smallest].First) < 0)
                {
                    smallest = left;
                }
            }
            if (2 * right < size)
            {
                if (comparer.Compare(heap[right].First, heap[smallest].First) < 0)
                {
                    smallest = right;
                }
            }
            if (smallest != cell)
            {
                SwapFirstWithFirst(smallest, cell);
                // The value pushed down may now be out of order within the child cell or against
                // grandchildren, so the check repeats there.
                HeapifyMin(smallest);
            }
            return exchange;
        }

        private bool HeapifyMax(int cell)
        {
            var exchange = false;
            // fix cell disorder
            if (2 * cell + 1 < size)
            {
                if (comparer.Compare(heap[cell].Last, heap[cell].First) < 0)
                {
                    exchange = true;
                    SwapFirstWithLast(cell, cell);
                }
            }

            // fix heap order property
            var largest = cell;
            var left = 2 * cell + 1;
            var right = left + 1;
            var secondCellOnLeft = false; // is second entry in left cell greater that last entry in current cell?
            // A full child compares by its Last; a child that holds only the final element
            // (2*child+1 == size) compares by its First, which is then its maximum.
            if (2 * left + 1 < size)
            {
                if (comparer.Compare(heap[left].Last, heap[largest].Last) > 0)
                {
                    largest = left;
                }
            }
            else if ((2 * left + 1) == size)
            {
                if (comparer.Compare(heap[left].First, heap[largest].Last) > 0)
                {
                    largest = left;
                    secondCellOnLeft = true;
                }
            }

            var secondCellOnRight = false; // is second entry in right cell greater that last entry in current cell?
            if (2 * right + 1 < size)
            {
                if (comparer.Compare(heap[right].Last, heap[largest].Last) > 0)
                {
                    largest = right;
                }
            }
            else if ((2 * right + 1) == size)
            {
                if (comparer.Compare(heap[right].First, heap[largest].Last) > 0)
                {
                    largest = right;
                    secondCellOnRight = true;
                }
            }

            if (largest != cell)
            {
                // When the largest value is a lone First in the child, it is swapped with this
                // cell's Last through the First slot.
                if (secondCellOnLeft || secondCellOnRight)
                {
                    SwapFirstWithLast(largest, cell);
                }
                else
                {
                    SwapLastWithLast(largest, cell);
                }
                HeapifyMax(largest);
            }
            return exchange;
        }

        private void BubbleUpMin(int i)
        {
            // The root has no parent, so nothing can move up.
            if (i <= 0) return;
            TEntry iev;
            var ip = heap[i].GetFirst(out iev);
            var ipp = ip;
            var targetCell = ((i + 1) / 2) - 1;

            // Parents' Firsts move down one level each until one is not larger; the held value is
            // written once at the stop point.
            while (i > 0)
            {
                ip = heap[targetCell = ((i + 1) / 2) - 1].First;
                // Comparison is strict, so equal priorities stay below their parent.
                if (comparer.Compare(ipp, ip) < 0) //  k[i] < k[PARENT(i)]
                {
                    UpdateFirst(i, ip, heap[targetCell].FirstEntry);
                    ip = ipp;
                    i = targetCell;
                }
                else break;
            }
            UpdateFirst(i, ipp, iev);
        }

        private void BubbleUpMax(int i)
        {
            // The root has no parent, so nothing can move up.
            if (i <= 0) return;
            TEntry iev;
            var ip = heap[i].GetLast(out iev);
            var ipp = ip;
            var targetCell = ((i + 1) / 2) - 1;

            while (i > 0)
            {
                ip = heap[targetCell = ((i + 1) / 2) - 1].Last;
                // Parents' Lasts move down one level while the held value is strictly larger.
                if (comparer.Compare(ipp, ip) > 0) //  k[i] > k[PARENT(i)]
                {
                    UpdateLast(i, ip, heap[targetCell].LastEntry);
                    ip = ipp;
                    i = targetCell;
                }
                else break;
            }
            UpdateLast(i, ipp, iev);
        }

        private void UpdateLast(int cell, TPriority ep, TEntry ev)
        {
            // Writing through the array element updates the stored struct in place; a copy in a
            // local would lose the change.
            heap[cell].UpdateLast(ep, ev, cell);
        }

        private void UpdateFirst(int cell, TPriority ep, TEntry ev)
        {
            heap[cell].UpdateFirst(ep, ev, cell);
        }

        private TEntry CheckEntry(TEntry ev, out int cell, out bool isfirst)
        {
            var position = ev.Position;
            // A position of -1 or beyond the occupied range means the entry is not stored.
            if (position < 0 || position >= size)
            {
                cell = -1;
                isfirst = false;
                return null;
            }
            // Position splits into cell and slot; for example 5 gives cell 2, Last.
            cell = position / 2;
            isfirst = ((position % 2) == 0);

            var checkEv = isfirst ? heap[cell].FirstEntry : heap[cell].LastEntry;
            // Position is trusted only when that slot still holds this very object.
            if (!ReferenceEquals(checkEv, ev))
            {
                // A mismatch is logged only for entries not marked canceled.
                if (!ev.Canceled) Logger.WriteError(string.Concat("HeapQueue.DeleteEntry^", name), string.Format("Invalid entry, doesn't match in queue!\r\nPRIORITY: '{0}'\r\nPOSITION: '{1}'\r\nCANCELLED: '{2}'", ev.Priority, ev.Position, ev.Canceled));
                return null;
            }

            return ev;
        }

        public TPriority DeleteMin(out TEntry ev)
        {
            if (size == 0)
            {
                // Callers must check IsEmpty first; an empty heap throws.
                throw new ApplicationException();
            }
            TEntry res;
            var timeSpan = heap[0].GetFirst(out res);
            if (res != null) res.Position = -1;
            if (size == 1)
            {
                size = 0;
                heap[0].UpdateFirst(default(TPriority), null, 0);
            }
            else
            {
                // The final element moves to the root, size shrinks, and HeapifyMin sifts it down
                // and fixes the root's pair.
                var lastcell = (size - 1) / 2;
                if (size % 2 == 0)
                {
                    TEntry lastEntry;
                    var lastValue = heap[lastcell].GetLast(out lastEntry);
                    UpdateFirst(0, lastValue, lastEntry);
                    heap[lastcell].UpdateLast(default(TPriority), null, 0);
                }
                else
                {
                    TEntry firstEntry;
                    var lastValue = heap[lastcell].GetFirst(out firstEntry);
                    UpdateFirst(0, lastValue, firstEntry);
                    heap[lastcell].UpdateFirst(default(TPriority), null, 0);
                }
                size--;
                HeapifyMin(0);
            }
            ev = res;
            return timeSpan;
        }

        public void Clear()
        {
            // Clearing is queued like other changes and takes effect on the next OnProcess.
            queue.Enqueue(new EntryArgs(Actions.Clear, null));
        }

        public override string ToString()
        {
            using (var jsonBuilder = InstanceProvider.Get<JsonBuilder>())
            {
                jsonBuilder.WriteStartObject();
                // Capacity in entries, two per cell.
                jsonBuilder.Write("capacity", heap.Length * 2);
                jsonBuilder.Write("first", DateTimeUtil.ToString(PeakExpire));
                // The scheduler is named only when it is not the one called default.
                if (!StringUtil.IsEquals(scheduler.Name, "default", true)) jsonBuilder.Write("scheduler", scheduler.Name);
                jsonBuilder.Write("duration", DateTimeUtil.ToString(duration));
                jsonBuilder.WriteEndObject();

                return jsonBuilder.ToString();
            }
        }

        private class EntryArgs
        {
            /// <summary>
            /// Operation to apply to Entry when OnProcess dequeues this request.
            /// </summary>
            public readonly Actions Action;
            public readonly TEntry Entry;

            public EntryArgs()
            {
            }

            public EntryArgs(Actions action, TEntry entry)
            {
                Action = action;
                Entry = entry;
            }
        }

        private enum Actions : byte
        {
            Insert = 0,
            Remove = 1,
            Clear = 2
        }

        private struct Interval
        {
            internal TPriority First;
            internal TPriority Last;

            internal TEntry FirstEntry;
            internal TEntry LastEntry;

            public TPriority GetFirst(out TEntry e)
            {
                e = FirstEntry;
                return First;
            }

            /// <summary>
            /// Clearing a slot passes a null entry, which leaves every Position untouched.
            /// </summary>
            public void UpdateFirst(TPriority p, TEntry e, int cell)
            {
                if (e != null) e.Position = 2 * cell;
                First = p;
                FirstEntry = e;
            }

            public TPriority GetLast(out TEntry e)
            {
                e = LastEntry;
                return Last;
            }

            public void UpdateLast(TPriority p, TEntry e, int cell)
            {
                // The Last slot's position is always the odd one after First's, 2*cell+1.
                if (e != null) e.Position = 2 * cell + 1;
                Last = p;
                LastEntry = e;
            }

            public override string ToString()
            {
                using (var jsonBuilder = InstanceProvider.Get<JsonBuilder>())
                {
                    jsonBuilder.WriteStartObject();
                    jsonBuilder.Write("first", First);
                    jsonBuilder.Write("firstEntry", FirstEntry);
                    jsonBuilder.Write("last", Last);
                    jsonBuilder.Write("lastEntry", LastEntry);
                    jsonBuilder.WriteEndObject();

                    return jsonBuilder.ToString();
                }
            }
        }
    }
}
