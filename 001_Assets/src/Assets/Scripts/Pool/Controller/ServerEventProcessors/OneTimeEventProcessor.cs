/*
 * Lets a processor accept its event type only once: the first ProcessEvent sets processed, after
 * which CanProcess returns false for every event.
 */
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors
{
	class OneTimeEventProcessor<TEvent> : SingleEventProcessor<TEvent> where TEvent : AbstractControllerEvent
	{
		private bool processed;

		public OneTimeEventProcessor() { }

		public override bool CanProcess(AbstractControllerEvent e)
		{
			return base.CanProcess(e) && !processed;
		}

		/// <summary>
		/// Subclasses that override this must call base to set the flag.
		/// </summary>
		public override void ProcessEvent(TEvent e)
		{
			processed = true;
		}
	}
}
