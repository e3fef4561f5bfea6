/*
 * Turns local match actions into room messages for the current room, and defines the opponent-turn
 * state. Each message is stamped with local time, names the player on turn as sender and lists the
 * other player as recipient. Each send reports its completion to HandleResponse, which turns any
 * failure into a MatchDisconnectCmd on Pool.CmdQueue. The PvP and PvE senders supply the shot and
 * give-up messages, which the base class leaves empty.
 */
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Rooms.Messages;
using UnityEngine;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform.Room
{
    /// <summary>
    /// Expects the same six message types as PlayerTurnRoomState, so the two turn states differ
    /// only in their type.
    /// </summary>
    public class OpponentTurnRoomState : BaseRoomState
    {
        public OpponentTurnRoomState()
        {
        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[] {
                PoolMessageTypes.MSG_w2s_GIVE_UP,
                PoolMessageTypes.MSG_w2c_TURN_START,
                PoolMessageTypes.MSG_w2s_SHOT,
                PoolMessageTypes.MSG_w2s_MOVE_BALL,
                PoolMessageTypes.MSG_w2s_AIM,
                RoomMessageTypes.Reserved.LEAVE_ROOM
            };

        }
    }

    public class BaseUserMsgSender
    {
        protected PoolGameUser user;

        public BaseUserMsgSender()
        {
            // Owner is read once here, so Pool.Model.Owner must be set before a sender is built,
            // and a later change of Owner is not seen by this sender.
            this.user = Pool.Model.Owner;
        }

        protected Drarorel.Identifier roomID
        {
            get
            {
                // Resolved from the room manager on every access, so each message carries the room
                // that is current at send time, not at construction.
                return Drarorel.Runtime.InstanceProvider.Get<Drarorel.Rooms.RoomManagerBase<PlatformRoomClient, PoolGameUser>>().CurrentRoomID;
            }
        }

        public void SendMatchStartConfirm()
        {
            // Unlike the turn messages, this one always names the owner's UserID as sender and
            // uses a fixed recipient collection holding 1. It is sent reliably.
            this.user.RoomSend(new RoomMessage(roomID, 0, System.DateTime.Now, PoolMessageTypes.MSG_w2s_MATCH_READY, RoomMessageFlags.Reliable, user.UserID, new Drarorel.Collections.Collection<long>() { 1 }, null), null, HandleMatchStartConfirmResponse);
        }

        private void HandleMatchStartConfirmResponse(Drarorel.Runtime.Services.CompletionArgs<Drarorel.NullObject> args)
        {
            HandleResponse(args);
        }

        public void SendTurnStart()
        {
            this.user.RoomSend(new RoomMessage(roomID, 0, System.DateTime.Now, PoolMessageTypes.MSG_w2s_TURN_START, RoomMessageFlags.Reliable, CurrentPlayerID, OpponentID, null), null, HandleResponse);
        }

        public void SendReturnBall()
        {
            this.user.RoomSend(new RoomMessage(roomID, 0, System.DateTime.Now, PoolMessageTypes.MSG_w2s_RETURN_BALL, RoomMessageFlags.Reliable, CurrentPlayerID, OpponentID, null), null, HandleResponse);
        }

        public void SendMoveBall(UnityEngine.Vector3 position)
        {
            // Scales the Unity x and z to integer physics coordinates, and the cast truncates
            // toward zero: with a WorldScale() of 1000, x = 0.5237 gives 523 and -0.5237 gives
            // -523. The local physics places the cue ball before sending, so the table and the
            // message hold the same integer position.
            Pool.Model.LastCuBallIntPos = new Vector2i((int)(position.x * Pool.Model.Physics.WorldScale()), (int)(position.z * Pool.Model.Physics.WorldScale()));
            Pool.Model.Physics.PlaceCueBall(Pool.Model.LastCuBallIntPos);
            BallMoveData moveBallData = new BallMoveData() { BallId = 0, Position = Pool.Model.LastCuBallIntPos };
            this.user.RoomSend(new RoomMessage(roomID, 0, System.DateTime.Now, PoolMessageTypes.MSG_w2s_MOVE_BALL, RoomMessageFlags.Reliable, CurrentPlayerID, OpponentID, moveBallData), null, HandleResponse);
        }

        public void SendAim(AimData aimData)
        {
            // Aim updates use RoomMessageFlags.None, while every other message here is sent
            // Reliable.
            this.user.RoomSend(new RoomMessage(roomID, 0, System.DateTime.Now, PoolMessageTypes.MSG_w2s_AIM, RoomMessageFlags.None, CurrentPlayerID, OpponentID, aimData), null, HandleResponse);
        }

        public void SendAimEnd()
        {
            // Direction of 0, 0 means: Aim has ended.
            var aimData = new AimData() { Direction = new Vector2i(0, 0) };
            // Because a zero direction marks the end, a live aim sent with direction (0, 0) would
            // read as an end.
            this.user.RoomSend(new RoomMessage(roomID, 0, System.DateTime.Now, PoolMessageTypes.MSG_w2s_AIM, RoomMessageFlags.None, CurrentPlayerID, OpponentID, aimData), null, HandleResponse);
        }

        public void SendShotStart(ShotStartData shotStartData)
        {
            this.user.RoomSend(new RoomMessage(roomID, 0, System.DateTime.Now, PoolMessageTypes.MSG_w2s_SHOT_START, RoomMessageFlags.Reliable, CurrentPlayerID, OpponentID, shotStartData), null, HandleResponse);
        }

        /// <summary>
        /// The base class sends nothing for a shot or a give-up; only the PvP and PvE subclasses
        /// send these messages.
        /// </summary>
        public virtual void SendShot(ShotData shotData)
        {

        }

        public virtual void SendGiveUp()
        {

        }


        protected Drarorel.Collections.Collection<long> OpponentID
        {
            get
            {
                // Each read builds a new one-element collection holding the player who is not on
                // turn.
                if (Pool.Model.Match.IsOwnerTurn())
                {
                    return new Drarorel.Collections.Collection<long>() { Pool.Model.Opponent.UserID };
                }
                else
                {
                    return new Drarorel.Collections.Collection<long>() { Pool.Model.Owner.UserID };
                }
            }
        }

        protected long CurrentPlayerID
        {
            get
            {
                // The player IsOwnerTurn() reports as on turn becomes the sender, so during the
                // opponent's turn messages carry the opponent's UserID.
                if (Pool.Model.Match.IsOwnerTurn())
                {
                    return Pool.Model.Owner.UserID;
                }
                else
                {
                    return Pool.Model.Opponent.UserID;
                }
            }
        }

        protected void HandleResponse(Drarorel.Runtime.Services.CompletionArgs<Drarorel.NullObject> args)
        {
            // Logs every completion, showing OK when Error is null. Only HasError triggers the
            // disconnect, so a failed send from any method here ends the match through the command
            // queue.
            Drarorel.Diagnostics.Logger.WriteDebug("HandleResponse", args.Error == null ? "OK" : args.Error.ToString());
            if (args.HasError)
            {
                Drarorel.Diagnostics.Logger.WriteWarning("UserMsgSender Error", args.Result.ToString());
                Pool.CmdQueue.Add(new MatchDisconnectCmd());
            }
        }
    }

    public class PvPUserMsgSender : BaseUserMsgSender
    {
        public PvPUserMsgSender() : base() { }

        public override void SendShot(ShotData shotData)
        {
            this.user.RoomSend(new RoomMessage(roomID, 0, System.DateTime.Now, PoolMessageTypes.MSG_w2s_SHOT, RoomMessageFlags.Reliable, CurrentPlayerID, OpponentID, shotData), null, HandleResponse);
        }

        public override void SendGiveUp()
        {
            // Give-up ignores whose turn it is and always goes from the owner to the opponent.
            this.user.RoomSend(new RoomMessage(roomID, 0, System.DateTime.Now, PoolMessageTypes.MSG_w2s_GIVE_UP, RoomMessageFlags.Reliable, Pool.Model.Owner.UserID, new Drarorel.Collections.Collection<long>() {
                Pool.Model.Opponent.UserID
            }, null), null, HandleResponse);
        }
    }

    public class PvEUserMsgSender : BaseUserMsgSender
    {
        public PvEUserMsgSender() : base() { }

        public override void SendShot(ShotData shotData)
        {
            this.user.RoomSend(new RoomMessage(roomID, 0, System.DateTime.Now, PoolMessageTypes.MSG_w2s_SHOT, RoomMessageFlags.Reliable, CurrentPlayerID, OpponentID, shotData), null, HandleResponse);
        }
        public override void SendGiveUp()
        {
            this.user.RoomSend(new RoomMessage(roomID, 0, System.DateTime.Now, PoolMessageTypes.MSG_w2s_GIVE_UP, RoomMessageFlags.Reliable, Pool.Model.Owner.UserID, new Drarorel.Collections.Collection<long>() {
                Pool.Model.Opponent.UserID
            }, null), null, HandleResponse);

        }

    }

}
