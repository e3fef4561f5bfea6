/*
 * Extends login handling for the club: the shared login steps run first, then the club menu state
 * machine is set to None.
 */
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Platform.Room;
using UnityEngine;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.User
{
    using Events.User;

    class ClubUserLoggedInEventProcessor: BaseUserLoggedInEventProcessor
    {
        private ClubFsm fsm;

        public ClubUserLoggedInEventProcessor(ClubFsm fsm) : base()
        {
            this.fsm = fsm;
        }

        public override void ProcessEvent(OwnerLoggedInCtrlEvent e)
        {
            // Base steps run first, so the logged-in event is fired before the menu state changes.
            base.ProcessEvent(e);

            fsm.ChangeState(ClubMenuState.None);
        }
    }
}
