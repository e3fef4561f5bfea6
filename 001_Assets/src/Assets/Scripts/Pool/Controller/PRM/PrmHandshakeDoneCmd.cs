/*
 * Holds the command open across the handshake. Execute subscribes to MatchInitedEvent, sets the
 * room message state and announces the handshake. HandleMatchInited later unsubscribes and
 * completes.
 */
using Assets.Scripts.Common.Controller.Commands;
using Drarorel;
using Assets.Scripts.Pool.Events;
using Drarorel.Multiplayer.Rooms.Messages;
using Assets.Scripts.Pool.Events.Match;
using UnityEngine;
using Assets.Scripts.Pool.Events.Room;
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;

namespace Assets.Scripts.Pool.Controller.PRM
    {
    public class PrmHandshakeDoneCmd : AbstractContinuousCmd
        {
        public PrmHandshakeDoneCmd(Identifier roomId) : base(roomId)
            {
            }

        /// <summary>
        /// When the handshake is accepted, sets whose turn it is and waits for MatchInitedEvent
        /// before completing; if not accepted, it completes at once.
        /// </summary>
        protected override void Execute()
            {
            if (Pool.Service.Platform.RoomMsgStateManager.CheckMsg(RoomMsgType.MATCH_HANDSHAKE_DONE) && Pool.Model.Match != null)
                {
                // Subscribing before the handshake event fires means a MatchInitedEvent raised
                // while that event is handled still reaches this command.
                Pool.Observer.AddListener<MatchInitedEvent>(HandleMatchInited);

                // Any starting ID other than the owner's gives OpponentTurnRoomState, not only the
                // opponent's.
                if (Pool.Model.Match.StartingPlayerID == Pool.Model.Owner.UserID)
                    {
                    Pool.Service.Platform.RoomMsgStateManager.State = new PlayerTurnRoomState();
                    }
                else
                    {
                    Pool.Service.Platform.RoomMsgStateManager.State = new OpponentTurnRoomState();
                    }
                Pool.Observer.FireEvent<MatchHandshakeDoneEvent>(new MatchHandshakeDoneEvent());
                }
            else
                {
                OnCompleted(this);
                }
            }

        private void HandleMatchInited(MatchInitedEvent e)
            {
            // Unsubscribing first makes this a one-shot handler, so a later MatchInitedEvent
            // cannot complete the command a second time.
            Pool.Observer.RemoveListener<MatchInitedEvent>(HandleMatchInited);
            OnCompleted(this);
            }
        }
    }
