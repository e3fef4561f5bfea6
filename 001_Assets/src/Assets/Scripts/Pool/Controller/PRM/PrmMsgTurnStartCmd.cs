/*
 * Acknowledges the turn-start room message by completing immediately, changing no model or state.
 */
using Assets.Scripts.Common.Controller.Commands;
using Drarorel;
using Drarorel.Multiplayer.Rooms.Messages;

namespace Assets.Scripts.Pool.Controller.PRM
    {
    public class PrmMsgTurnStartCmd : AbstractContinuousCmd
        {

        public PrmMsgTurnStartCmd(Identifier roomId) : base(roomId)
            {
            }

        protected override void Execute()
            {
            OnCompleted(this);
            }
        }
    }
