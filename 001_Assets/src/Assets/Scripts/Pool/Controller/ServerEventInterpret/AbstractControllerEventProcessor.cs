/*
 * Defines the common shape of controller event handlers. A subclass sets the event type it handles
 * and may set a postpone condition, and callers can ask CanProcess, IsProcessingPostponed and
 * Priority before calling ProcessEvent. Destroy is an empty hook.
 */
using System;
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Controller.ServerEventInterpret
{
    public abstract class AbstractControllerEventProcessor
    {
        public enum ProcessorPriority
        {
            Default = 0,
            High = 50,
            Critical = 100
        }

        protected Type processedEventType;
		protected Func<AbstractControllerEvent, bool> postponeCondition;

        public abstract void ProcessEvent(AbstractControllerEvent e);

	    public virtual int Priority()
		{
		    return 0;
		}

        public virtual bool CanProcess(AbstractControllerEvent e)
        {
            // Compares exact runtime types, so an event whose type derives from processedEventType
            // is not matched.
            return processedEventType == e.GetType();
        }

        public bool IsProcessingPostponed(AbstractControllerEvent e)
        {
            // False whenever no condition has been set.
            return postponeCondition != null && postponeCondition(e);
        }
		
		public virtual void Destroy()
		{
		}
    }
}
