using Drarorel.Diagnostics;
using System;
using PoolEvents = Assets.Scripts.Pool.Events;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.ServerEventInterpret;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors
{
    /// <summary>
    /// Processes single event for all SEI/EP's.
    /// Derive from it to change event and processor to your own.
    /// </summary>
    /// <typeparam name="TEvent">A type of event to process.</typeparam>
    public abstract class SingleEventProcessor<TEvent>: AbstractControllerEventProcessor where TEvent: AbstractControllerEvent
    {
        /// <summary>
        /// The event type is stored so the base class can match events to this processor.
        /// </summary>
        public SingleEventProcessor() : base()
        {
            this.processedEventType = typeof(TEvent);
        }

        /// <summary>
        /// Sealed so subclasses handle only the typed overload below.
        /// </summary>
        public sealed override void ProcessEvent(AbstractControllerEvent e)
		{
			Logger.WriteDebug("SingleEventProcessor.ProcessEvent", "Proccesing event "+e.GetType().ToString() + " " + e.GetHashCode());
            var specificEvent = e as TEvent;
            // An event of another type here means the routing sent it to the wrong processor, so
            // processing stops with an exception.
            if(specificEvent == null)
                throw new Exception("Processing wrong event " + e.GetType() + " in processor " + GetType());
            ProcessEvent(specificEvent);
        }

        /// <summary>
        /// This method will be called automatically, when event of type TEvent appears. Override it to process the event.
        /// </summary>
        /// <param name="e">To process.</param>
        abstract public void ProcessEvent(TEvent e);
    }
}
