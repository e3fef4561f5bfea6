/*
 * Turns a server rematch event into a RequestReceived rematch status change fired through the
 * observer, with no other state change.
 */
using Assets.Scripts.Pool.Events.AfterMatch;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.AfterMatch
{
    class RematchEventProcessor : SingleEventProcessor<RematchServerEvent>
    {
        public RematchEventProcessor()
        {
        }

        public override void ProcessEvent(RematchServerEvent e)
        {
            Pool.Observer.FireEvent(new RematchStatusChangedEvent(RematchStatusChangedEvent.RematchStatus.RequestReceived));
        }
    }
}
