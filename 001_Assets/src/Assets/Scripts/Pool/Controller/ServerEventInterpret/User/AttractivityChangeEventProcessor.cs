/*
 * Copies the attractivity value from a server event onto the owner model, then fires a local
 * change event so listeners learn the new value.
 */
using Assets.Scripts.Pool.Defs;

namespace Assets.Scripts.Pool.Controller.ServerEventInterpret.User
{
    using Events.User;
    using Model;

    public class AttractivityChangeEventProcessor: ServerEventProcessors.SingleEventProcessor<Events.User.AttractivityChangedServerEvent>
    {
        public AttractivityChangeEventProcessor()
        {
        }
		
        public override void ProcessEvent(AttractivityChangedServerEvent e)
        {
            Pool.Model.Owner.Attractivity = e.Data.Attractivity;
            // The fired value is read back from the model after assignment, so it always matches
            // what was stored.
            Pool.Observer.FireEvent(new AttractivityChangedEvent(Pool.Model.Owner.Attractivity));
        }
    }
}
