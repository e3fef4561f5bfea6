/*
 * Reports a failed cue recharge by firing a failed TransactionStateChangeEvent; the club and
 * after-match subclasses call this first and then change their own FSM state.
 */
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Multiplayer.Client;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform
{
    internal class BaseCueRechargingFailedEventProcessor : SingleEventProcessor<CueRechargingFailedServerEvent>
    {
        public BaseCueRechargingFailedEventProcessor()
        {
        }

        public override void ProcessEvent(CueRechargingFailedServerEvent e)
        {
            Pool.Observer.FireEvent<TransactionStateChangeEvent>(new TransactionStateChangeEvent(TransactionStateChangeEvent.State.Failed));
        }
    }
}
