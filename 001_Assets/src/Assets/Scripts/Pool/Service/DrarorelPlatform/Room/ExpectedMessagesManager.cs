/*
 * Defines the room states used to filter incoming room messages. Each state lists the message type
 * codes it accepts and uses CanSendShots to say whether shots may be sent. The base constructor
 * fills the list by calling the state's SetExpectedMsgs override, and CheckMsg then tests a code
 * against that array. The states hold no links to one another; a holder moves on by creating the
 * next state, which PlatformRoomMsgStateManager's public State setter allows.
 */
using System.Linq;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform.Room
{
    /// <summary>
    /// Every state here accepts RoomDisconnect and ServerControlCommand, so those two codes pass in
    /// any state; the remaining codes in each list are what tell the states apart.
    /// </summary>
    public abstract class BaseRoomState 
    {
        /// <summary>
        /// Assigned once, during construction, by SetExpectedMsgs; if an override left it null,
        /// CheckMsg would throw, because Enumerable.Contains rejects a null source.
        /// </summary>
        protected short[] expectedMessages;
        /// <summary>
        /// Overrides run from the base constructor, before the derived constructor body, so they
        /// must not read anything a derived constructor sets, such as CanSendShots.
        /// </summary>
        protected abstract void SetExpectedMsgs();
        
        /// <summary>
        /// Defaults to false; only the player-turn, opponent-turn, opponent-shot and player-shot
        /// states set it to true in their constructors. As a public field it can also be changed on
        /// an instance from outside.
        /// </summary>
        public bool CanSendShots = false;
        
        public BaseRoomState()
        {
            // This virtual call is what leaves every subclass with a filled list straight after
            // construction; the derived constructor body runs only after it returns.
            SetExpectedMsgs();
        }

        public bool CheckMsg(short msg)
        {
            // Linear search over a short array; duplicate codes do no harm and an empty list
            // rejects every code. Example: a MatchSync code checked against RoomEnteredRoomState
            // returns false, while the same code against HandshakeAwaitingRoomState returns true.
            return expectedMessages.Contains(msg);
        }
    }

    /// <summary>
    /// Starting state chosen by PlatformRoomMsgStateManager; apart from the pair every state
    /// accepts, only UserConnect is expected.
    /// </summary>
    public class RoomEnteredRoomState : BaseRoomState
    {
        public RoomEnteredRoomState()
        {
            
        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[]
            {
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.UserConnect,           //   1
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.RoomDisconnect,        //   2
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ServerControlCommand, // 100
            };
        }
    }
    
    /// <summary>
    /// Same codes as the entered state plus MatchStart, so a late UserConnect is still accepted
    /// here.
    /// </summary>
    public class StartingMatchRoomState : BaseRoomState
    {
        public StartingMatchRoomState()
        {
           
        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[]
            { 
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchStart,            //  11
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.RoomDisconnect,        //   2
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ServerControlCommand, // 100
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.UserConnect,           //   1
            };
        }
    }
    
    /// <summary>
    /// Expects HandshakeDone, and is the first of these states to accept MatchSync; every later
    /// state accepts it as well.
    /// </summary>
    public class HandshakeAwaitingRoomState : BaseRoomState
    {
        public HandshakeAwaitingRoomState()
        {
           
        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[]
            {
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.HandshakeDone,         //  21
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.RoomDisconnect,        //   2

                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ServerControlCommand, // 100
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchSync,             //  60
            };
        }
    }
    
    /// <summary>
    /// Chat messages are accepted only in this state and the turn and shot states that follow, up
    /// to TurnEndedRoomState; MatchEndRoomState leaves them out.
    /// </summary>
    public class PlayerTurnStartedRoomState : BaseRoomState
    {
        public PlayerTurnStartedRoomState()
        {
            CanSendShots = true;
        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[]
            {
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ShotResult,            //  32
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchEnd,              //  13
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.RoomDisconnect,        //   2

                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ServerControlCommand, // 100
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchSync,             //  60
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ChatMessage,           // 52
            }; 
        }
    }
    
    /// <summary>
    /// Widest list of these states: ShotStart, Aim, ReturnBall and MoveBallEnd appear in no other
    /// state, and MoveBall appears elsewhere only in TurnStartInitedRoomState.
    /// </summary>
    public class OpponentTurnStartedRoomState : BaseRoomState
    {
        public OpponentTurnStartedRoomState()
        {
            CanSendShots = true;
        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[]
            {
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ShotResult,           //  32
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ShotStart,            //  30
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.Aim,                  //  29
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MoveBall,             //  27
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ReturnBall,           //  26
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MoveBallEnd,          //  28
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchEnd,             //  13
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.RoomDisconnect,       //   2

                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ServerControlCommand, // 100
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchSync,             //  60
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ChatMessage,          // 52
            };
        }
    }
    
    /// <summary>
    /// Accepts exactly the same codes as PlayerShotRoomState, and CanSendShots is true in both.
    /// </summary>
    public class OpponentShotRoomState : BaseRoomState
    {
        public OpponentShotRoomState()
        {
            CanSendShots = true;
        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[]
            {
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ShotResult,           //  32
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchEnd,             //  13
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.RoomDisconnect,       //   2

                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ServerControlCommand, // 100
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchSync,             //  60
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ChatMessage,          // 52
            };
        }
    }
    
    /// <summary>
    /// Only state that accepts Shot, and it leaves CanSendShots false.
    /// </summary>
    public class OpponentShotResultCameRoomState : BaseRoomState
    {
        public OpponentShotResultCameRoomState()
        {
        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[]
            {
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.Shot,                 //  31
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchEnd,             //  13
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.RoomDisconnect,       //   2

                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ServerControlCommand, // 100
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchSync,             //  60
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ChatMessage,          // 52
            };
        }
    }
    
    public class PlayerShotRoomState : BaseRoomState
    {
        public PlayerShotRoomState()
        {
            CanSendShots = true;
        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[]
            {
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ShotResult,           //  32
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchEnd,             //  13
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.RoomDisconnect,       //   2

                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ServerControlCommand, // 100
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchSync,             //  60
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ChatMessage,          // 52

            };
        }
    }

    /// <summary>
    /// Only state that accepts TurnStartConfirm; it also takes MoveBall and ShotResult, while
    /// CanSendShots stays false.
    /// </summary>
    public class TurnStartInitedRoomState : BaseRoomState
    {
        public TurnStartInitedRoomState()
        {
        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[]
            {
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ShotResult,             //  32
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.TurnStartConfirm,       //  24
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchEnd,               //  13
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.RoomDisconnect,         //   2

                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ServerControlCommand,   // 100
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchSync,              //  60
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MoveBall,               //  27
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ChatMessage,            // 52
            };
        }
    }
    
    /// <summary>
    /// Only state that accepts TurnStart.
    /// </summary>
    public class TurnEndedRoomState : BaseRoomState
    {
        public TurnEndedRoomState()
        {

        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[]
            {
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.TurnStart,              //  25 
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchEnd,               //  13
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.RoomDisconnect,         //   2
                
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ServerControlCommand,   // 100
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchSync,              //  60
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ChatMessage,            // 52
            };
        }
    }
    
    /// <summary>
    /// Narrowest list: the pair every state accepts plus MatchSync, so MatchEnd, chat and every
    /// ball or shot code fail CheckMsg here.
    /// </summary>
    public class MatchEndRoomState : BaseRoomState
    {
        public MatchEndRoomState()
        {
          
        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[]
            {
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.RoomDisconnect,        //   2
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ServerControlCommand, // 100
                Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchSync,             //  60
 
            };
        }
    }
}
