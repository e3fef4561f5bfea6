/*
 * Replaces the model's free-coin state with a new timestamped wrapper built from the server
 * event's data, then fires an update event carrying that stored wrapper.
 */
using Assets.Scripts.Pool.Controller.ServerEventProcessors;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Model;

namespace Assets.Scripts.Pool.Controller.ServerEventInterpret.User
{
    public class FreeCoinStateChangeEventProcessor: SingleEventProcessor<FreeCoinStateServerEvent>
    {
        public FreeCoinStateChangeEventProcessor()
        {
        }

        public override void ProcessEvent(FreeCoinStateServerEvent e)
        {
            // A fresh wrapper is built on each event.
            Pool.Model.FreeCoinsState = new TimeStampedFreeCoinsState(e.Data);
            Pool.Observer.FireEvent(new FreeCoinsStateUpdateEvent(Pool.Model.FreeCoinsState));
        }
    }
}
