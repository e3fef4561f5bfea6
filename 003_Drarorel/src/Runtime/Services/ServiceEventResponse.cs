/*
 * Service response that carries a list of events and can be pooled. Dispose gives it back to
 * InstanceProvider, and Reset clears the error, result and events so the next user starts empty.
 */
namespace Drarorel.Runtime.Services
{
    using Drarorel.Principal;
    using Drarorel.Serialization;
    using System;
    using System.Collections.Generic;

    public class ServiceEventResponse : ServiceResponse, IDisposable, IPoolable
    {
        protected List<Event> events;
        private PoolableMode mode;

        public ServiceEventResponse()
        {
            // The list is created once and cleared on Reset, so a pooled instance keeps its
            // capacity.
            this.events = new List<Event>(10);
        }

        public PoolableMode Mode
        {
            get
            {
                return this.mode;
            }
            set
            {
                this.mode = value;
            }
        }

        public int Capacity { get { return 0; } }

        public void Reset()
        {
            this.error = null;
            this.bs = null;
            this.events.Clear();
        }

        public void Free()
        {
        }

        public void Dispose()
        {
            InstanceProvider.Release<ServiceEventResponse>(this);
        }

        public List<Event> Events
        {
            get
            {
                return this.events;
            }
        }

        public override void Clear()
        {
            base.Clear();
            this.Reset();
        }

        /// <summary>
        /// Only the error and events are written; the result field and headers are left out.
        /// </summary>
        public override void Serialize(Builder builder)
        {
            builder.Write("error", this.error);
            builder.WriteArray("events", this.events);
        }

        public override void Deserialize(Parser parser)
        {
            this.error = parser.Read<ServiceError>("error");
            // The parsed collection replaces the list, and a later Reset clears that new list.
            this.events = parser.ReadCollection<Event>("events");
        }
    }
}
