using Pool.Controller.AppFsm.ClubState;
using Pool.Events.Platform.Room;
using Pool.Observer;
using UnityEngine;
using PoolEvent = Assets.Scripts.Common.Events.AbstractEvent;
using PoolObserver = Pool.Observer.Observer;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.User
{
    using Events.Platform.Notification;
    using Events.User;

    class ClubUserLoggedInEventProcessor: BaseUserLoggedInEventProcessor
    {
        private ClubFsm fsm;

        public ClubUserLoggedInEventProcessor(ClubFsm fsm) : base()
        {
            this.fsm = fsm;
        }

        /// <summary>
        /// The menu state is reset only after the base login handling has run.
        /// </summary>
        public override void ProcessEvent(OwnerLoggedInCtrlEvent e)
        {
            base.ProcessEvent(e);

            fsm.ChangeState(ClubMenuState.None);
        }
    }
}
