/*
 * Base for queued commands that finish asynchronously and report back through OnCompleted or
 * OnFailed; they run only while the room given at construction is still the current room.
 */
namespace Assets.Scripts.Common.Controller.Commands
{
    using Assets.Scripts;
    using Assets.Scripts.Pool.Service.DrarorelPlatform;
    using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
    using Drarorel;
    using Drarorel.Diagnostics;
    using Drarorel.Net.Handlers;
    using Drarorel.ClientSDK.Core;
    using Drarorel.Rooms;
    using Drarorel.Runtime;

    public abstract class AbstractContinuousCmd : AbstractCommand
    {
        private Identifier _roomId;

        public AbstractContinuousCmd(Identifier roomId)
        {
            _roomId = roomId;
        }

        protected Identifier CurrentRoomId
        {
            // Read from the room manager on each access, so it reflects room changes made after
            // construction.
            get { return InstanceProvider.Get<RoomManagerBase<PlatformRoomClient, PoolGameUser>>().CurrentRoomID; }
        }

        public System.Action<AbstractContinuousCmd> OnCompleted { get; set; }

        public System.Action<AbstractContinuousCmd> OnFailed { get; set; }

        protected override ExceptionEventBase CheckConditions()
        {
            // On a room change OnFailed is called here and a non-null exception is returned, so
            // TryToExecute stops; CanExecute goes through this check as well and fires OnFailed
            // the same way.
            if (CurrentRoomId != this._roomId)
            {
                OnFailed(this);
                return new ExceptionEventBase();
            }

            return base.CheckConditions();
        }
    }
}
