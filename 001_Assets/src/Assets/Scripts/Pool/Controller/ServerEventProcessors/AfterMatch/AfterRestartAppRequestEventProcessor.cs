/*
 * Handles an app restart request after a match in three steps, in order: it runs the base
 * handling, announces the rematch as refused, and dispatches a new restart request through the
 * event router.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Events.AfterMatch;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.Match;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.AfterMatch
{
    class AfterRestartAppRequestEventProcessor : OneTimeEventProcessor<RestartAppRequestCtrlEvent>
    {
        private bool restartProcessed;

        public AfterRestartAppRequestEventProcessor()
            : base()
        {
        }

        public override void ProcessEvent(RestartAppRequestCtrlEvent e)
        {
            base.ProcessEvent(e);

            Pool.Observer.FireEvent(new RematchStatusChangedEvent(RematchStatusChangedEvent.RematchStatus.Refused));
            // RestartAppRequestEventProcessor is one handler for this event type; it resets and
            // restarts the application.
            Pool.Controller.EventRouter.DispatchEvent(new RestartAppRequestCtrlEvent());
        }
    }
}
