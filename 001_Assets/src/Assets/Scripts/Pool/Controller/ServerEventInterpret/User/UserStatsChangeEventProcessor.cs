/*
 * Replaces the owner model's stats with the stats carried by a stats-changed server event. It
 * swaps the whole object rather than merging fields, and it fires no events.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.User;
using Assets.Scripts.Pool.Controller.ServerEventProcessors;

namespace Assets.Scripts.Pool.Controller.ServerEventInterpret.User
{
    public class UserStatsChangeEventProcessor : SingleEventProcessor<UserStatsChangedServerEvent>
    {
        public UserStatsChangeEventProcessor()
        {
        }


        public override void ProcessEvent(UserStatsChangedServerEvent e)
        {
            Pool.Model.Owner.Stats = e.Data.Stats;
        }
    }
}
