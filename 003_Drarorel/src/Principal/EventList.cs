/*
 * Keeps events in ID order for readers that poll by the last ID they have seen. The counter holds
 * the last ID handed out; Insert stamps each event with the next ID under syncRoot and appends it,
 * so IDs rise along the list. HasEvents tests, HasAndRemoveEvents trims read entries, and
 * FillEvents copies up to topCount unread events into a caller's list. Trimming scans from the
 * front until the first ID above the reader's last ID, which relies on that ascending order. The
 * counter can be seeded from an earlier lastEventID.
 */
using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace Drarorel.Principal
{
    public sealed class EventList : Collections.Collection<Event>
    {
        private readonly object syncRoot;
        private int indexer;

        public EventList(int lastEventID = 0)
            : base(10)
        {
            this.syncRoot = new object();
            this.indexer = lastEventID;
        }

        public int LastEventID
        {
            get { return this.indexer; }
            internal set { this.indexer = value; }
        }

        public void Insert(Event value)
        {
            if (value == null) throw new ArgumentNullException("value");

            lock (this.syncRoot)
            {
                // With the counter at 4 the event gets ID 5 and the counter becomes 5.
                value.EventID = this.indexer = this.indexer + 1;
                this.Add(value);
            }
        }

        public bool HasAndRemoveEvents(int lastReadEventID)
        {
            // Computed before taking the lock, from the state at call time.
            bool hasEvents = this.indexer > lastReadEventID && this.Count > 0;

            if (this.Count > 0)
            {
                lock (this.syncRoot)
                {
                    if (this.indexer > lastReadEventID)
                    {
                        // E.g. IDs 3, 4, 5 and lastReadEventID 4 give start 2, so IDs 3 and 4 are
                        // removed and 5 stays.
                        int start = 0;
                        while (start < this.Count && this[start].EventID <= lastReadEventID)
                            start++;

                        if (start > 0)
                            this.RemoveRange(0, start);
                    }
                    else
                        this.Clear();
                }
            }

            return hasEvents;
        }

        public bool HasEvents(int lastReadEventID)
        {
            return this.indexer > lastReadEventID && this.Count > 0;
        }

        public bool FillEvents(int lastReadEventID, bool removePrevious, int topCount, List<Event> events)
        {
            // Returns false without locking when both lists are empty.
            if (this.Count > 0 || events.Count > 0)
            {
                lock (this.syncRoot)
                {
                    int old = events.Count;

                    if (this.indexer > lastReadEventID)
                    {
                        int start = 0;
                        while (start < this.Count && this[start].EventID <= lastReadEventID)
                            start++;

                        // Inserting at events.Count - old puts the new events at the front of the
                        // caller's list in order; e.g. caller [X] with unread IDs 5, 6 becomes [5,
                        // X] and then [5, 6, X].
                        for (int i = start; i < start + topCount && i < this.Count; i++)
                            events.Insert(events.Count - old, this[i]);

                        if (start > 0)
                        {
                            if (removePrevious)
                                this.RemoveRange(0, start);
                        }
                    }
                    else if (removePrevious)
                        this.Clear();

                    for (int i = events.Count - old + 1; i < events.Count; i++)
                        events[i].EventID = this.indexer = this.indexer + 1;

                    // True whenever the caller's list has any entry, including ones it held before
                    // the call.
                    return events.Count > 0;
                }
            }

            return false;
        }

        public List<Event> GetEvents()
        {
            lock (this.syncRoot)
                return this.Count <= 0 ? null : this.GetRange(0, this.Count);
        }

        public void Clear(bool resetIndexer)
        {
            lock (this.syncRoot)
            {
                this.Clear();
                // After a reset the next inserted event gets ID 1.
                if (resetIndexer) this.indexer = 0;
            }
        }
    }
}
