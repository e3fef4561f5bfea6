/*
 * Assigns the opponent when another user connects to the room; the owner's own connect event only
 * completes the command.
 */
using Assets.Scripts.Common.Controller.Commands;
using Drarorel;
using Assets.Scripts.Pool.Controller.Commands.Platform.Room;
using Drarorel.Multiplayer.Rooms.Events;
using Assets.Scripts.Pool.Service.DrarorelPlatform;

namespace Assets.Scripts.Pool.Controller.PRM
    {
    public class PrmMsgConnectCmd : AbstractContinuousCmd
        {
        private ConnectEventData<PoolGameUser> data;

        public PrmMsgConnectCmd(ConnectEventData<PoolGameUser> data, Identifier roomId) : base(roomId)
            {
            this.data = data;
            }

        protected override void Execute()
        {
            if (data.User.UserID != Pool.Model.Owner.UserID)
            {
                // Opponent assignment runs as its own queued command, so this command completes
                // without waiting for it.
                Pool.CmdQueue.Add(new AssignOpponentCmd(data.User.User));
            }

			OnCompleted(this);
            }
        }
    }
