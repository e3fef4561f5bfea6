/*
 * Moves the pre-match FSM to RoomJoined with the RoomJoinedEvent impulse when the server confirms
 * the room join, and only then fires RoomJoinedEvent, so view listeners see the FSM already in its
 * new state.
 */
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Platform.Room;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform.Room
{
	class RoomJoinedEventProcessor : SingleEventProcessor<RoomJoinedServerEvent>
	{
        private PreMatchFsm preMatchFsm;

		public RoomJoinedEventProcessor(PreMatchFsm preMatchFsm)
        {
            this.preMatchFsm = preMatchFsm;
        }

        public override void ProcessEvent(RoomJoinedServerEvent e)
        {
            preMatchFsm.ChangeState(PreMatchState.RoomJoined, PreMatchImpulse.RoomJoinedEvent);

			Pool.Observer.FireEvent<Assets.Scripts.Pool.Events.Platform.Room.RoomJoinedEvent>(new Assets.Scripts.Pool.Events.Platform.Room.RoomJoinedEvent());
        }
	}
}
