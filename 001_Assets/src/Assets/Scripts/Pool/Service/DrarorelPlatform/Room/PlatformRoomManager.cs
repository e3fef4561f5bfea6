/*
 * Bridges platform room messages and game events. On registration it binds one typed handler per
 * message type, and each handler wraps the payload, room id and timestamp into a server event sent
 * through Pool.Controller.EventRouter. Three values gate traffic: the cached room id, the turn id
 * from the last valid TurnStart, and a match flag set by a valid MatchStart and cleared by a valid
 * MatchEnd. Send methods stamp outgoing RoomMessages with that room and turn id, and many return
 * early without a match. IsErrorRelevant uses the same values.
 */
using System;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.AfterMatch;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform.Room;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Assets.Scripts.Utils;
 
namespace Assets.Scripts.Pool.Service.DrarorelPlatform.Room
{
    public class PlatformRoomManager : BaseRoomManager 
    {
        /// <summary>
        /// Copied from the base CurrentRoomID in OnRoomIdChanged; every send reads this copy, so a
        /// message built before that call carries its unset value.
        /// </summary>
        private Identifier currentRoomId;
        /// <summary>
        /// Stays 0 until the first TurnStart that passes IsStillValid; it is attached to every
        /// outgoing message and compared in IsErrorRelevant.
        /// </summary>
        private short currentTurnId;
        /// <summary>
        /// False until a valid MatchStart arrives and false again after a valid MatchEnd; while it
        /// is false the guarded Send methods return without logging or sending.
        /// </summary>
        private bool isMatchActive;
        
        public Identifier CurrentRoomId { get { return currentRoomId; } }
        public short CurrentTurnId { get { return currentTurnId; } }
        public bool IsMatchActive
        {
            get { return isMatchActive; }
        }
        protected override void OnRegisterRoomEvents()
        {
            RegisterRoomDataEvent<Match>(RoomMessageDataTypes.MatchStart, HandleMatchStart);
            RegisterRoomDataEvent<HandshakeDoneData>(RoomMessageDataTypes.HandshakeDone, HandleHandshakeDone);
            RegisterRoomDataEvent<ShotData>(RoomMessageDataTypes.Shot, HandleShot);
            RegisterRoomDataEvent<Drarorel.Multiplayer.Simulation.Ball>(RoomMessageDataTypes.ReturnBall, HandleReturnBall);
            RegisterRoomDataEvent<BallMoveData>(RoomMessageDataTypes.MoveBall, HandleMoveBall);
            // MovingBall shares the MoveBall handler, so listeners receive a MoveBallServerEvent
            // for both and cannot tell them apart by event type.
            RegisterRoomDataEvent<BallMoveData>(RoomMessageDataTypes.MovingBall, HandleMoveBall);
            RegisterRoomDataEvent<AimData>(RoomMessageDataTypes.Aim, HandleAim);
            RegisterRoomDataEvent<DisconnectEventData>(RoomMessageDataTypes.RoomDisconnect, HandleRoomUserDisconnect);
            RegisterRoomDataEvent<MatchEnd>(RoomMessageDataTypes.MatchEnd, HandleMatchEnd);
            RegisterRoomDataEvent<ShotStartData>(RoomMessageDataTypes.ShotStart, HandleShotStart);
            RegisterRoomDataEvent<TurnStartData>(RoomMessageDataTypes.TurnStart, HandleTurnStart);
            RegisterRoomDataEvent<Item32>(RoomMessageDataTypes.TurnStartConfirm, HandleTurnStartConfirm);
            RegisterRoomDataEvent<ChatMessageData>(RoomMessageDataTypes.ChatMessage, HandleChatMessage);
            // Reroll messages are dispatched as a rematch event; the NullObject payload is
            // dropped.
            RegisterRoomDataEvent<NullObject>(RoomMessageDataTypes.Reroll, HandleRematch);
            RegisterRoomDataEvent<ShotResultData>(RoomMessageDataTypes.ShotResult, HandleShotResult);
            RegisterRoomDataEvent<ServerCtrlData>(RoomMessageDataTypes.ServerControlCommand, HandleServerCtrl);
            RegisterRoomDataEvent<MatchSyncData>(RoomMessageDataTypes.MatchSync, HandleSync);
            // A fresh manager starts in RoomEnteredRoomState, so each registration discards
            // whatever state the previous manager had reached.
            Pool.Service.Platform.RoomMsgStateManager = new PlatformRoomMsgStateManager();
        }

        public override void OnRoomIdChanged()
        {
            // Sends read currentRoomId rather than the base property, so this copy has to be
            // refreshed here for outgoing messages to name the new room.
            currentRoomId = this.CurrentRoomID;
        }
        
        private void HandleServerCtrl(DateTime dateTime, Identifier roomId, ServerCtrlData data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new ServerControlServerEvent(roomId, dateTime, data));
        }
        
        private void HandleSync(DateTime dateTime, Identifier roomId, MatchSyncData data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new MatchSyncServerEvent(roomId, dateTime, data));
        }

        private void HandleTurnStart(DateTime dateTime, Identifier roomID, TurnStartData data)
        {
            var ev = new TurnStartServerEvent(roomID, dateTime, data);
            // The turn id and the dispatch both depend on IsStillValid, so a stale TurnStart
            // neither changes currentTurnId nor reaches listeners. Example: a valid TurnStart with
            // ID 7 makes every later send carry turn 7.
            if (ev.IsStillValid())
            {
                currentTurnId = data.ID;
                Pool.Controller.EventRouter.DispatchEvent(ev);
            }
        }

        private void HandleTurnStartConfirm(DateTime dateTime, Identifier roomID, Item32 data)
        {
            // The Item32 payload is not forwarded; the event carries only the room and the time.
            Pool.Controller.EventRouter.DispatchEvent(new TurnStartConfirmServerEvent(roomID, dateTime));
        }

        protected override void OnMessageConnect(DateTime dateTime, Identifier roomID, ConnectEventData<PoolGameUser> data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new PlayerConnectServerEvent(roomID, dateTime, data));
        }

        private void HandleMatchStart(DateTime dateTime, Identifier roomID, Match data)
        {
            var ev = new MatchStartServerEvent(roomID, dateTime, data);
            // Only a still-valid MatchStart sets the flag, so a stale one leaves the guarded sends
            // disabled.
            if (ev.IsStillValid())
            {
                isMatchActive = true;
                Pool.Controller.EventRouter.DispatchEvent(ev);
            }
        }

        private void HandleMatchEnd(DateTime dateTime, Identifier roomID, MatchEnd data)
        {
            var ev = new MatchEndServerEvent(roomID, dateTime, data);
            if (ev.IsStillValid())
            {
                // The flag is cleared before dispatch, so code reacting to the match end already
                // finds the guarded sends for moves, aim and shots disabled.
                isMatchActive = false;
                Pool.Controller.EventRouter.DispatchEvent(ev);
            }
        }

        private void HandleShotStart(DateTime dateTime, Identifier roomID, ShotStartData data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new ShotStartServerEvent(roomID, dateTime, data));
        }

        private void HandleShotResult(DateTime dateTime, Identifier roomID, ShotResultData data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new ShotResultServerEvent(roomID, dateTime, data));
        }

        private void HandleRoomUserDisconnect(DateTime dateTime, Identifier roomID, DisconnectEventData data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new UserDisconnectedServerEvent(roomID, dateTime, data));
        }

        private void HandleMoveBall(DateTime dateTime, Identifier roomID, BallMoveData data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new MoveBallServerEvent(roomID, dateTime, data));
        }

        private void HandleReturnBall(DateTime dateTime, Identifier roomID, Drarorel.Multiplayer.Simulation.Ball data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new ReturnBallServerEvent(roomID, dateTime, data));
        }

        private void HandleHandshakeDone(DateTime dateTime, Identifier roomID, HandshakeDoneData data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new HandshakeDoneServerEvent(roomID, dateTime, data));
        }
        
        private void HandleShot(DateTime dateTime, Identifier roomID, ShotData data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new ShotServerEvent(roomID, dateTime, data));
        }

        private void HandleAim(DateTime dateTime, Identifier roomID, AimData data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new AimServerEvent(roomID, dateTime, data));
        }

        private void HandleRematch(DateTime dateTime, Identifier roomID, NullObject data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new RematchServerEvent(roomID, dateTime));
        }

        private void HandleChatMessage(DateTime dateTime, Identifier roomID, ChatMessageData message)
        {
            Pool.Controller.EventRouter.DispatchEvent(new ChatMessageReceivedCtrlEvent(roomID, dateTime, message));
        }
        
        /// <summary>
        /// The game's room messages carry no product changes.
        /// </summary>
        private void Send(RoomMessage message)
        {
            // Every sender below goes through this overload, so each message this class sends
            // passes null as the second Send argument.
            Send(message, null);
        }

        public void SendMatchStartConfirm()
        {
            Logger.WriteDebug("PlatformRoomManager.SendMatchStartConfirm", "Trying to send.");
            // Not guarded by isMatchActive, so it can go out before a MatchStart has been
            // accepted; the sender is always the owner, and the recipient list holds the literal
            // 1, as SendShot's does.
            Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.MatchStartConfirm, RoomMessageFlags.Reliable, Pool.Model.Owner.UserID, new Collection<long>() {1}, null, currentTurnId));
        }
        public void SendMoveBall(Vector2i cueBallPos)
        {
            // Guard shared by the in-match senders; an inactive match returns before the debug
            // log, so nothing is logged either.
            if (!isMatchActive) return;
            
            Logger.WriteDebug("PlatformRoomManager.SendMoveBall", "Trying to send.");
            // The position passed as cueBallPos is sent for ball id 0 only.
            var moveBallData = new BallMoveData() { BallId = 0, Position = cueBallPos };
            // Reliable MoveBall, whereas SendMovingBall sends the same payload as MovingBall with
            // the Unreliable flag.
            Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.MoveBall, RoomMessageFlags.Reliable, CurrentPlayerID, OpponentID, moveBallData, currentTurnId));
        }
        
        
        public void SendMovingBall(Vector2i cueBallPos)
        {
            if (!isMatchActive) return;
            
            Logger.WriteDebug("PlatformRoomManager.SendMovingBall", "Trying to send.");
            var moveBallData = new BallMoveData() { BallId = 0, Position = cueBallPos };
            Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.MovingBall, RoomMessageFlags.Unreliable, CurrentPlayerID, OpponentID, moveBallData, currentTurnId));
        }

        public void SendAim(AimData aimData)
        {
            if (!isMatchActive) return;
            
            Logger.WriteDebug("PlatformRoomManager.SendAim", "Trying to send.");
            // Sender and recipient follow the turn: when IsOwnerTurn is true, the owner sends to
            // the opponent; otherwise the opponent's id is the sender and the owner is the
            // recipient.
            Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.Aim, RoomMessageFlags.Unreliable, CurrentPlayerID, OpponentID, aimData, currentTurnId));
        }
        
        public void SendAimEnd()
        {
            if (!isMatchActive) return;
            
            Logger.WriteDebug("PlatformRoomManager.SendAimEnd", "Trying to send.");
            // Aim end has no message type of its own; it is an Aim with direction (0, 0), and only
            // that zero vector sets it apart from SendAim.
            var aimData = new AimData() {Direction = new Vector2i(0, 0)};
            Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.Aim, RoomMessageFlags.Unreliable, CurrentPlayerID, OpponentID, aimData, currentTurnId));
        }

        public void SendShotStart(ShotStartData shotStartData)
        {
            if (!isMatchActive) return;
            
            Logger.WriteDebug("PlatformRoomManager.SendShotStart", "Trying to send.");
            Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.ShotStart, RoomMessageFlags.Reliable, CurrentPlayerID, OpponentID, shotStartData, currentTurnId));
        }
        
        public void SendTurnStartConfirm(Item32 id)
        {
            if (!isMatchActive) return;
            
            Logger.WriteDebug("PlatformRoomManager.SendTurnStartConfirm", "Trying to send.");
            // The caller's id goes out as the payload, while the header still carries
            // currentTurnId from the last valid TurnStart.
            Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.TurnStartConfirm, RoomMessageFlags.Reliable, CurrentPlayerID, OpponentID, id, currentTurnId));
        }
        
        public void SendSync(MatchSyncData matchSyncData)
        {
            Logger.WriteDebug("PlatformRoomManager.SendSync", "Trying to send.");
            // Sent with or without an active match; the owner is both the sender and the sole
            // recipient.
            Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.MatchSync, RoomMessageFlags.Reliable, Pool.Model.Owner.UserID, new Collection<long>() {Pool.Model.Owner.UserID}, matchSyncData, currentTurnId));
        }

        public void SendShot(ShotData shotData)
        {
            if (!isMatchActive) return;
            
            Logger.WriteDebug("PlatformRoomManager.SendShot", "Trying to send.");
            // The sender follows the turn, but the recipient list is the literal 1 rather than
            // OpponentID.
            Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.Shot, RoomMessageFlags.Reliable, CurrentPlayerID, new Collection<long>() {1}, shotData, currentTurnId));
        }

        public void SendGiveUp()
        {
            if (!isMatchActive) return;
            
            Logger.WriteDebug("PlatformRoomManager.SendGiveUp", "Trying to send.");
            // Always from the owner to the opponent, whoever's turn it is.
            Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.GiveUp, RoomMessageFlags.Reliable, Pool.Model.Owner.UserID, new Collection<long>() {Pool.Model.Opponent.UserID}, null, currentTurnId));
        }

        public void SendChatMessage(ChatMessage msg)
        {
            Logger.WriteDebug("PlatformRoomManager.SendChatMessage", "Trying to send.");
            // Custom messages send their text in CustomText; any other type sends only its
            // MessageID. There is no isMatchActive guard.
            if (msg.Type == ChatMessageTypes.Custom) Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.ChatMessage, RoomMessageFlags.Reliable, Pool.Model.Owner.UserID, new Collection<long>() {Pool.Model.Opponent.UserID}, new ChatMessageData() {CustomText = msg.Data}, currentTurnId));
            else Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.ChatMessage, RoomMessageFlags.Reliable, Pool.Model.Owner.UserID, new Collection<long>() {Pool.Model.Opponent.UserID}, new ChatMessageData() {MessageID = msg.ID}, currentTurnId));
        }

        public void SendRematchRequest()
        {
            Logger.WriteDebug("PlatformRoomManager.SendRematchRequest", "Trying to send.");
            // Not guarded, so a rematch request can still be sent after MatchEnd has cleared
            // isMatchActive.
            Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.Reroll, RoomMessageFlags.Reliable, Pool.Model.Owner.UserID, new Collection<long>() {Pool.Model.Opponent.UserID}, null, currentTurnId));
        }

        public void SendDisconnect()
        {
            Logger.WriteDebug("PlatformRoomManager.SendDisconnect", "Trying to send.");
            // The payload reports the owner leaving normally with a zero time span;
            // HandleRoomUserDisconnect receives the same DisconnectEventData type.
            Send(new RoomMessage(CurrentRoomId, 0, DateTime.Now, RoomMessageDataTypes.RoomDisconnect, RoomMessageFlags.Reliable, Pool.Model.Owner.UserID, new Collection<long>() {Pool.Model.Opponent.UserID}, 
                new DisconnectEventData(Pool.Model.Owner.UserID, RoomUserStatus.Disconnected, RoomUserRole.Disconnecter, RoomLeaveMode.Normal, TimeSpan.Zero), currentTurnId));
        }

        /// <summary>
        /// Holds the player who is not taking the current turn, in a new one-element collection on
        /// each read; during the opponent's turn that is the owner's id.
        /// </summary>
        Collection<long> OpponentID
        {
            get
            {
                if (MatchExt.IsOwnerTurn(Pool.Model.Match)) 
                    return new Collection<long>(){Pool.Model.Opponent.UserID};
                return new Collection<long>(){Pool.Model.Owner.UserID};
            }
        }

        /// <summary>
        /// Reads the same IsOwnerTurn check as OpponentID, so for one turn state the two properties
        /// name the two players in opposite roles.
        /// </summary>
        long CurrentPlayerID
        {
            get
            {
                if (MatchExt.IsOwnerTurn(Pool.Model.Match))
                    return Pool.Model.Owner.UserID;
                return Pool.Model.Opponent.UserID;
            }
        }

        protected override bool IsErrorRelevant(RoomMessage message, CompletionArgs<NullObject> result)
        {
            // An error counts only if it belongs to this room, a match is running and the
            // message's turn is the current one. Example: with currentTurnId 5, a failed send
            // stamped with turn 4 returns false, as does any error after MatchEnd.
            if (currentRoomId == message.RoomID && IsMatchActive && message.TurnID == CurrentTurnId)
            {
                return true;
            }
            return false;
        }
    }
}
