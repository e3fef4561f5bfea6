/*
 * Keeps timed entries in a double-ended heap whose array cells each hold a smaller slot First and
 * a larger slot Last, and reports entries whose priority has been reached. Insert, Remove and
 * Clear do not touch the heap; they enqueue requests on a ConcurrentQueue that OnProcess drains in
 * order before reading the current time. That time is DateTime.UtcNow ticks when no interval
 * handler is given, otherwise the handler's value, and each entry at or below it is popped with
 * DeleteMin and then reinserted, dropped or added to the caller's expired list. Each entry stores
 * its slot index in Position, kept current by Interval.UpdateFirst and UpdateLast, so removal
 * needs no search. The instance registers itself with a Scheduler, and Call forwards an entry to
 * the callback given at construction.
 */
namespace Drarorel.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using Drarorel.Diagnostics;
    using Drarorel.Runtime;
    using Drarorel.Serialization.Json;
    using Drarorel.Threading;
    using Drarorel.Utilities;

    /// <summary>
    /// Minimal heap priority queue class.
    /// Is suitable for time based entries.
    /// Time is represented as Int64 tick count.
    /// Represented by a double ended binary heap 
    /// implemented using a min-max heap.
    /// Is threadsafe for inserting and deleting.
    /// </summary>
    public class HeapQueue<TPriority, TEntry> : IHeapQueue where TPriority : IComparable<TPriority>, IEquatable<TPriority> where TEntry : class, IHeapEntry<TPriority>
    {
        private readonly string name;                                                   // for identity
        private readonly Scheduler scheduler;                                           // for treading
        private readonly Action<TEntry> callback;                                       // for node expired
        /// <summary>
        /// Holds Insert, Remove and Clear requests from any thread until OnProcess applies them to
        /// the heap in arrival order.
        /// </summary>
        private readonly ConcurrentQueue<EntryArgs> queue;                              // temporary buffer queue
        private readonly IComparer<TPriority> comparer;                                 // priority comparer
        private readonly HeapPriorityTypes heapPriority;                                // priority as milliseconds or seconds
        /// <summary>
        /// Set at the start of each expiry pass in OnProcess; entries whose priority is less than
        /// or equal to it are due, and PeakExpire measures from it.
        /// </summary>
        private TPriority expiredPriority;                                              // time of next expiration
        private TimeSpan duration;                                                      // duration of last processing
        /// <summary>
        /// Cell c holds priority positions 2c (First) and 2c+1 (Last), and its children are cells
        /// 2c+1 and 2c+2.
        /// </summary>
        private Interval[] heap;                                                        // the heap array
        /// <summary>
        /// Counts stored priorities, not cells, so the last occupied cell is (size - 1) / 2 and it
        /// holds only a First when size is odd.
        /// </summary>
        private Int32 size;                                                             // the size
        private readonly Func<TPriority> intervalHandler;                               // interval handler, e.g. pacemaker

        public string Name { get { return name; } }
        public Int32 Count { get { return size; } }                                     // the queue size
        /// <summary>
        /// Each Interval cell holds two priorities, so 1024 cells report 2048.
        /// </summary>
        public Int32 Capacity { get { return heap.Length * 2; } }                       // the array size
        public Boolean IsEmpty { get { return size == 0; } }                            // is empty
        /// <summary>
        /// The smallest priority sits in heap[0].First; an empty heap yields default(TPriority),
        /// which is 0 for the two accepted types.
        /// </summary>
        public TPriority Peak { get { return (size == 0) ? default(TPriority) : heap[0].First; } }
        private TimeSpan PeakExpire
        {
            get
            {
                // Example: Peak 5000 and expiredPriority 3000 give delta 2000, read as 2000
                // seconds when heapPriority is non-default and 2000 milliseconds otherwise; an
                // empty heap gives zero.
                Int64 delta = !IsEmpty ? Convert.ToInt64(Peak) - Convert.ToInt64(expiredPriority) : 0;
                return (heapPriority != default(HeapPriorityTypes)) ? TimeSpan.FromSeconds(delta) : TimeSpan.FromMilliseconds(delta);
            }
        }
        ////////////////////////////////////////////
        public HeapQueue(string name, Action<TEntry> callback, Func<TPriority> intervalHandler, Scheduler scheduler, IComparer<TPriority> comparer, HeapPriorityTypes heapPriority, Int32 capacity = 1024)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            // Later code converts priorities with Convert.ToInt64 and, without an interval
            // handler, unboxes DateTime.UtcNow.Ticks as TPriority, so other types are rejected
            // here.
            if (typeof(TPriority) != typeof(Int64) && typeof(TPriority) != typeof(Int32))
                throw new NotSupportedException("Not supported type of TPriority!");

            // using Int32 type of TPriority a delegate must be defined with next pacemakr interval as Ticks
            if (typeof(TPriority) == typeof(Int32) && intervalHandler == null)
                throw new ArgumentNullException("intervalHandler", "For Int32 type of TPriority must be defined!");

            // Rounds capacity up to a power of two for the cell count: 1000 becomes 1024, 1024
            // stays 1024, and 0 or a negative value gives 1.
            Int32 i = 1; while (i < capacity) i <<= 1;
            this.name = name;
            this.callback = callback;
            this.queue = new ConcurrentQueue<EntryArgs>();
            this.heapPriority = heapPriority;
            this.comparer = comparer ?? Comparer<TPriority>.Default;
            heap = new Interval[i];
            size = 0;
            this.intervalHandler = intervalHandler;
            // The handler is called once here and its result is discarded.
            if (this.intervalHandler != null)
                this.intervalHandler.Invoke();
            this.scheduler = scheduler ?? Scheduler.Default;
            // Registration comes after every field is set.
            this.scheduler.Register(this);
        }

        /// <summary>
        /// Processes the heap queue.
        /// </summary>
        /// <param name="expired">out List of expired entries</param>
        void IHeapQueue.OnProcess(ref List<Object> expired)
        {
            // startTime feeds the duration that ToString reports.
            var startTime = DateTime.UtcNow;

            #region Process somehow thread safe queue for inserting entries into double ended priority queue (minmax heap)

            EntryArgs args;
            // Requests are applied in enqueue order, so an Insert followed by a Remove of the same
            // entry in one pass ends with the entry out of the heap.
            while (queue.TryDequeue(out args))
            {
                switch (args.Action)
                {
                    case Actions.Insert:
                        // An entry canceled before its Insert is processed is never placed in the
                        // heap.
                        if (args.Entry.Canceled)
                            continue;
                        InsertEntry(args.Entry.Priority, args.Entry);
                        break;
                    case Actions.Remove:
                        DeleteEntry(args.Entry);
                        break;
                    case Actions.Clear:
                        // Positions stored in the wiped entries are left unchanged; the range and
                        // reference checks in CheckEntry reject them later.
                        Array.Clear(heap, 0, heap.Length);
                        size = 0;
                        break;
                }
            }
            #endregion

            // Without a handler TPriority is Int64, because the constructor demands a handler for
            // Int32, so the boxed tick count unboxes to TPriority.
            expiredPriority = (intervalHandler == null) ? (TPriority)(object)DateTime.UtcNow.Ticks : intervalHandler.Invoke();

            #region While top entries are expired Delete min queue and add expired entries to the list

            // Example: expiredPriority 100 with minima 90, 100 and 120 pops 90 and 100 and stops
            // at 120.
            while (size > 0 && Peak.CompareTo(expiredPriority) <= 0)
            {
                TEntry entry;
                DeleteMin(out entry);
                // Priority is read again after removal, since the entry may now carry a different
                // priority than the one it was stored under.
                var priority = entry.Priority;

                // Entries with a non-positive priority or a Canceled flag are dropped without
                // being reported.
                if (priority.CompareTo(default(TPriority)) <= 0 || entry.Canceled)
                    continue;

                // A priority that has moved past expiredPriority sends the entry back into the
                // heap instead of the expired list.
                if (priority.CompareTo(expiredPriority) > 0) // if periodic
                    InsertEntry(priority, entry);
                else
                    expired.Add(entry);
            }
            #endregion

            ////////////////////////
            duration = DateTime.UtcNow.Subtract(startTime);
        }

        /// <summary>
        /// The as cast turns an object of another type into null before it reaches the callback.
        /// </summary>
        void IHeapQueue.Call(object entry)
        {
            callback(entry as TEntry);
        }

        /// <summary>
        /// Defers the insert until the next OnProcess; Count and Peak stay unchanged until then.
        /// </summary>
        public void Insert(TEntry entry)
        {
            queue.Enqueue(new EntryArgs(Actions.Insert, entry));
        }

        public void Remove(TEntry entry)
        {
            queue.Enqueue(new EntryArgs(Actions.Remove, entry));
        }

        /// <summary>
        /// Lists priorities in array position order (0, 1, 2 ...), not in sorted order.
        /// </summary>
        public List<Int64> GetPriorities()
        {
            var list = new List<Int64>(this.size);
            var enumerator = this.GetEnumerator();
            while (enumerator.MoveNext())
                list.Add(Convert.ToInt64(enumerator.Current));
            return list;
        }

        public IEnumerator<TPriority> GetEnumerator()
        {
            // Position i maps to cell i >> 1, to First for even i and to Last for odd i, so only
            // the size stored slots are visited.
            for (int i = 0; i < this.size; i++)
                yield return ((i % 2 == 0) ? heap[i >> 1].First : heap[i >> 1].Last);
        }

        /// <summary>
        /// Places ep at the next free position and restores heap order; it takes no lock and does
        /// not pass through the request queue.
        /// </summary>
        public void InsertEntry(TPriority ep, TEntry ev)
        {
            // Non-positive priorities are ignored, matching OnProcess, which drops such entries.
            if (ep.CompareTo(default(TPriority)) <= 0) return;

            if (size == 0)
            {
                size = 1;
                UpdateFirst(0, ep, ev);
                return;
            }

            // resize array
            if (size == 2 * heap.Length)
                Array.Resize(ref heap, heap.Length * 2);

            // intervals are compacted - size is even and greates than 0
            if (size % 2 == 0)
            {
                // With even size every cell is full, so the new value opens cell size / 2; for
                // size 4 that is cell 2, whose parent ((2 + 1) / 2) - 1 is cell 0.
                Int32 last = size / 2;              // last occupied cell
                Int32 parent = ((last + 1) / 2) - 1;// the father of last+1 interval
                var spare = heap[parent].Last; // spare value not stored, but it is in interval PARENT.LAST
                // A value above the parent's Last cannot sit below it, so the parent's Last moves
                // down into the new cell and ep becomes the parent's Last before climbing the max
                // side; otherwise ep opens the new cell and climbs the min side only if it
                // undercuts the parent's First.
                if (this.comparer.Compare(ep, spare) > 0)
                {
                    UpdateFirst(last, spare, heap[parent].LastEntry);
                    UpdateLast(parent, ep, ev);
                    BubbleUpMax(parent);
                }
                else
                {
                    UpdateFirst(last, ep, ev);
                    if (this.comparer.Compare(ep, heap[parent].First) < 0)
                        BubbleUpMin(last);
                }
            }
            // size is odd
            else
            {
                // With odd size the last cell holds only a First, and ep completes it on whichever
                // side keeps First no greater than Last.
                Int32 last = size / 2;                  // last occupied cell
                var first = heap[last].First;      // value of First entry
                if (this.comparer.Compare(ep, first) < 0)
                {
                    UpdateLast(last, first, heap[last].FirstEntry);
                    UpdateFirst(last, ep, ev);
                    BubbleUpMin(last);
                }
                else
                {
                    UpdateLast(last, ep, ev);
                    BubbleUpMax(last);
                }
            }
            // The empty case set size to 1 and returned early; both other cases grow it here.
            size++;
        }

        /// <summary>
        /// Removes ev from the slot its Position names, fills the hole with the value at the
        /// highest position, and reheapifies from that cell.
        /// </summary>
        private void DeleteEntry(TEntry ev)
        {
            Int32 cell;
            Boolean isfirst;
            // A null result means ev is not at the slot it claims, so nothing changes.
            var entry = CheckEntry(ev, out cell, out isfirst);
            if (entry == null) return;

            entry.Position = -1;
            // No occupied cell has a higher index than last, so removing from it needs no
            // reheapify.
            Int32 last = (size - 1) / 2;
            if (cell == last)
            {
                // When the removed First shares the last cell with a Last (even size), the Last
                // shifts into First so the cell stays filled from the front.
                if (isfirst)
                    if (size % 2 == 0)
                    {
                        TEntry e;
                        this.UpdateFirst(cell, heap[cell].GetLast(out e), e);
                        heap[cell].UpdateLast(default(TPriority), null, 0);
                    }
                    else
                        heap[cell].UpdateFirst(default(TPriority), null, 0);
                else
                    heap[cell].UpdateLast(default(TPriority), null, 0);
                size--;
            }
            else if (isfirst)
            {
                // The value at position size - 1 fills the hole: the last cell's Last when size is
                // even, its First when size is odd.
                if (size % 2 == 0)
                {
                    TEntry e;
                    this.UpdateFirst(cell, heap[last].GetLast(out e), e);
                    heap[last].UpdateLast(default(TPriority), null, 0);
                }
                else
                {
                    TEntry e;
                    this.UpdateFirst(cell, heap[last].GetFirst(out e), e);
                    heap[last].UpdateFirst(default(TPriority), null, 0);
                }
                size--;

                // HeapifyMin pushes the new First down; if it swapped First and Last inside this
                // cell, the value now in Last is checked against the ancestors' maxima, otherwise
                // the First is checked against their minima.
                if (this.HeapifyMin(cell))
                    BubbleUpMax(cell);
                else
                    BubbleUpMin(cell);
            }
            else
            {
                if (size % 2 == 0)
                {
                    TEntry e;
                    this.UpdateLast(cell, heap[last].GetLast(out e), e);
                    heap[last].UpdateLast(default(TPriority), null, 0);
                }
                else
                {
                    TEntry e;
                    this.UpdateLast(cell, heap[last].GetFirst(out e), e);
                    heap[last].UpdateFirst(default(TPriority), null, 0);
                }
                size--;

                // Mirror of the First case: HeapifyMax pushes the new Last down, and a swap inside
                // the cell sends the moved First up the min side.
                if (this.HeapifyMax(cell))
                    BubbleUpMin(cell);
                else
                    BubbleUpMax(cell);
            }
        }

        /// <summary>
        /// Swaps cell1's First with cell2's Last and refreshes both entries' Position; with cell1
        /// equal to cell2 it orders a single cell.
        /// </summary>
        private void SwapFirstWithLast(Int32 cell1, Int32 cell2)
        {
            TEntry e1, e2;
            TPriority ep = heap[cell1].GetFirst(out e1);
            this.UpdateFirst(cell1, heap[cell2].GetLast(out e2), e2);
            this.UpdateLast(cell2, ep, e1);
        }

        private void SwapLastWithLast(Int32 cell1, Int32 cell2)
        {
            TEntry e1, e2;
            TPriority ep = heap[cell2].GetLast(out e1);
            this.UpdateLast(cell2, heap[cell1].GetLast(out e2), e2);
            this.UpdateLast(cell1, ep, e1);
        }

        private void SwapFirstWithFirst(Int32 cell1, Int32 cell2)
        {
            TEntry e1, e2;
            TPriority ep = heap[cell2].GetFirst(out e1);
            this.UpdateFirst(cell2, heap[cell1].GetFirst(out e2), e2);
            this.UpdateFirst(cell1, ep, e1);
        }

        /// <summary>
        /// Sifts the First at cell down the min side; returns true only when this call swapped
        /// First and Last inside cell, and the recursive results are ignored.
        /// </summary>
        private Boolean HeapifyMin(Int32 cell)
        {
            Boolean swapped = false;
            // 2 * cell + 1 < size means the cell's Last position is occupied.
            if ((2 * cell + 1 < size) && (this.comparer.Compare(heap[cell].First, heap[cell].Last) > 0))
            {
                swapped = true;
                this.SwapFirstWithLast(cell, cell);
            }

            Int32 min = cell;
            Int32 left = 2 * cell + 1;
            Int32 right = left + 1;

            // 2 * left < size means the left child's First is occupied; with size 5, cell 0 has
            // children 1 (positions 2 and 3) and 2 (position 4 only), and both pass.
            if ((2 * left < size) && (this.comparer.Compare(heap[left].First, heap[min].First) < 0)) min = left;
            if ((2 * right < size) && (this.comparer.Compare(heap[right].First, heap[min].First) < 0)) min = right;

            if (min != cell)
            {
                // Moves the smaller child First up and continues from that child.
                this.SwapFirstWithFirst(min, cell);
                this.HeapifyMin(min);
            }

            return swapped;
        }

        /// <summary>
        /// Sifts the Last at cell down the max side, with the same return rule as HeapifyMin.
        /// </summary>
        private Boolean HeapifyMax(Int32 cell)
        {
            Boolean swapped = false;
            if ((2 * cell + 1 < size) && (this.comparer.Compare(heap[cell].Last, heap[cell].First) < 0))
            {
                swapped = true;
                this.SwapFirstWithLast(cell, cell);
            }

            Int32 max = cell;
            Int32 left = 2 * cell + 1;
            Int32 right = left + 1;
            // A full child competes with its Last, while a child holding only a First (2 * child +
            // 1 == size) competes with that First and sets ff; only the last occupied cell can
            // hold a single value, so ff describes whichever child wins.
            Boolean ff = false;

            // tries to find max, defined as the larger of "a" and "b.Last"
            if (2 * left + 1 < size)
            {
                if (this.comparer.Compare(heap[left].Last, heap[max].Last) > 0)
                    max = left;
            }
            else if ((2 * left + 1 == size) && (this.comparer.Compare(heap[left].First, heap[max].Last) > 0))
            {
                max = left;
                ff = true;
            }

            if (2 * right + 1 < size)
            {
                if (this.comparer.Compare(heap[right].Last, heap[max].Last) > 0)
                    max = right;
            }
            else if ((2 * right + 1 == size) && (this.comparer.Compare(heap[right].First, heap[max].Last) > 0))
            {
                max = right;
                ff = true;
            }

            if (max != cell)
            {
                // A child with only a First has no Last to exchange, so its First takes the
                // parent's Last.
                if (ff) this.SwapFirstWithLast(max, cell);
                else this.SwapLastWithLast(max, cell);
                this.HeapifyMax(max);
            }

            return swapped;
        }

        /// <summary>
        /// Moves the First at cell i up while it is smaller than the parent's First, shifting each
        /// parent down one level and writing the saved value and entry once at the stopping cell.
        /// </summary>
        private void BubbleUpMin(Int32 i)
        {
            if (i <= 0) return;

            TEntry e; var ep = heap[i].GetFirst(out e);
            var temp = ep;
            Int32 p = ((i + 1) / 2) - 1;
            // The parent of cell i is ((i + 1) / 2) - 1: cell 4 goes to 1, and cell 1 goes to 0.
            while (i > 0)
                if (this.comparer.Compare(temp, ep = heap[p = ((i + 1) / 2) - 1].First) < 0)
                {
                    UpdateFirst(i, ep, heap[p].FirstEntry);
                    ep = temp;
                    i = p;
                }
                else
                    break;
            UpdateFirst(i, temp, e);
        }

        /// <summary>
        /// Max-side counterpart of BubbleUpMin, comparing and shifting Last slots.
        /// </summary>
        private void BubbleUpMax(Int32 i)
        {
            if (i > 0)
            {
                TEntry e; var ep = heap[i].GetLast(out e);
                var temp = ep;
                Int32 p = ((i + 1) / 2) - 1;
                while (i > 0)
                    if (this.comparer.Compare(temp, ep = heap[p = ((i + 1) / 2) - 1].Last) > 0)
                    {
                        UpdateLast(i, ep, heap[p].LastEntry);
                        ep = temp;
                        i = p;
                    }
                    else
                        break;
                UpdateLast(i, temp, e);
            }
        }

        /// <summary>
        /// Passing the cell lets the Interval store Position 2 * cell + 1 on the entry.
        /// </summary>
        private void UpdateLast(Int32 cell, TPriority ep, TEntry ev)
        {
            this.heap[cell].UpdateLast(ep, ev, cell);
        }

        private void UpdateFirst(Int32 cell, TPriority ep, TEntry ev)
        {
            this.heap[cell].UpdateFirst(ep, ev, cell);
        }

        /// <summary>
        /// Turns ev.Position back into a cell and a slot and accepts the entry only when that slot
        /// holds this very object.
        /// </summary>
        private TEntry CheckEntry(TEntry ev, out Int32 cell, out Boolean isfirst)
        {
            Int32 position = ev.Position;

            // Position indexes stored priorities, so valid values run from 0 to size - 1; removed
            // entries carry -1.
            if (position < 0 || position >= size)
            {
                cell = -1;
                isfirst = false;
                return null;
            }

            // Example: position 7 is cell 3, Last; position 6 is cell 3, First.
            cell = position / 2;
            isfirst = position % 2 == 0;
            var entry = isfirst ? heap[cell].FirstEntry : heap[cell].LastEntry;

            if (ReferenceEquals(entry, ev))
                return ev;

            // A mismatch is logged only for an entry that is not Canceled; a canceled one returns
            // null without logging.
            if (!ev.Canceled)
                Logger.WriteError(string.Format("HeapQueue.DeleteEntry^{0}", this.name), string.Format("Invalid entry, doesn't match in queue!\r\nPRIORITY: '{0}'\r\nPOSITION: '{1}'\r\nCANCELLED: '{2}'", ev.Priority, ev.Position, ev.Canceled));

            return null;
        }

        /// <summary>
        /// Removes and returns the smallest priority with its entry, whose Position becomes -1.
        /// </summary>
        public TPriority DeleteMin(out TEntry ev)
        {
            // Callers must check size first; OnProcess does so in its loop condition.
            if (size == 0) throw new ApplicationException();

            var min = heap[0].GetFirst(out ev);
            if (ev != null)
                ev.Position = -1;

            if (size == 1)
            {
                size = 0;
                heap[0].UpdateFirst(default(TPriority), null, 0);
            }
            else
            {
                // The value at position size - 1 moves into the root's First before size shrinks,
                // and HeapifyMin then restores order downward.
                Int32 last = (size - 1) / 2;
                if (size % 2 == 0)
                {
                    TEntry e;
                    this.UpdateFirst(0, heap[last].GetLast(out e), e);
                    heap[last].UpdateLast(default(TPriority), null, 0);
                }
                else
                {
                    TEntry e;
                    this.UpdateFirst(0, heap[last].GetFirst(out e), e);
                    heap[last].UpdateFirst(default(TPriority), null, 0);
                }
                size--;

                this.HeapifyMin(0);
            }
            return min;
        }

        /// <summary>
        /// The clear waits for the next OnProcess; requests enqueued before it are applied first
        /// and then wiped.
        /// </summary>
        public void Clear()
        {
            queue.Enqueue(new EntryArgs(Actions.Clear, null));
        }

        /// <summary>
        /// Reports capacity in priority slots, the gap between Peak and the last expiredPriority,
        /// the scheduler's name and the duration of the last OnProcess.
        /// </summary>
        public override String ToString()
        {
            using (var builder = InstanceProvider.Get<JsonBuilder>())
            {
                builder.WriteStartObject();
                builder.Write("capacity", heap.Length * 2);
                builder.Write("first", DateTimeUtil.ToString(PeakExpire));
                builder.Write("scheduler", scheduler.Name);
                builder.Write("duration", DateTimeUtil.ToString(duration));
                builder.WriteEndObject();
                return builder.ToString();
            }
        }

        /// <summary>
        /// Immutable request record; Entry is null for Clear.
        /// </summary>
        private class EntryArgs
        {
            public readonly Actions Action;
            public readonly TEntry Entry;

            public EntryArgs() { }

            public EntryArgs(Actions action, TEntry entry)
            {
                Action = action;
                Entry = entry;
            }
        }

        /// <summary>
        /// Because this is a struct stored in an array, heap[cell].UpdateFirst and UpdateLast
        /// change the stored element in place; an Interval copied to a local would change only the
        /// copy.
        /// </summary>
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

            public void UpdateFirst(TPriority p, TEntry e, Int32 cell)
            {
                // Keeps the entry's Position in step with its slot, which CheckEntry relies on;
                // passing null empties the slot without touching any entry.
                if (e != null) e.Position = (cell * 2);
                First = p;
                FirstEntry = e;
            }

            public TPriority GetLast(out TEntry e)
            {
                e = LastEntry;
                return Last;
            }

            public void UpdateLast(TPriority p, TEntry e, Int32 cell)
            {
                if (e != null) e.Position = (cell * 2 + 1);
                Last = p;
                LastEntry = e;
            }

            public override String ToString()
            {
                using (var builder = InstanceProvider.Get<JsonBuilder>())
                {
                    builder.WriteStartObject();
                    builder.Write("first", this.First);
                    builder.Write("firstEntry", this.FirstEntry);
                    builder.Write("last", this.Last);
                    builder.Write("lastEntry", this.LastEntry);
                    builder.WriteEndObject();
                    return builder.ToString();
                }
            }

        }

        private enum Actions : byte { Insert, Remove, Clear };
    }
}
