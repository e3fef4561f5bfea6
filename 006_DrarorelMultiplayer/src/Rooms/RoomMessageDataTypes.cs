using Drarorel.Multiplayer.Rooms.Messages;

namespace Drarorel.Multiplayer.Rooms
{
	/// <summary>
	/// Room message type codes of a pool match (RoomMessage.type), under the names the game's room
	/// manager registers and sends. The codes are those of RoomMessageType and PoolRoomMessageType.
	/// </summary>
	public static class RoomMessageDataTypes
	{
		public const short UserConnect = RoomMessageType.CONNECT;
		public const short RoomDisconnect = RoomMessageType.DISCONNECT;
		public const short MatchStart = RoomMessageType.MATCH_START;
		public const short MatchEnd = RoomMessageType.MATCH_END;
		public const short Reroll = RoomMessageType.REMATCH;
		public const short MatchStartConfirm = PoolRoomMessageType.MATCH_START_CONFIRM;
		public const short HandshakeDone = PoolRoomMessageType.HANDSHAKE_DONE;
		/// <summary>
		/// Unreliable updates of a ball being moved, before the final MoveBall.
		/// </summary>
		public const short MovingBall = 22;
		public const short TurnStartConfirm = 24;
		public const short TurnStart = PoolRoomMessageType.TURN_START;
		public const short ReturnBall = PoolRoomMessageType.RETURN_BALL;
		public const short MoveBall = PoolRoomMessageType.MOVE_BALL;
		public const short MoveBallEnd = PoolRoomMessageType.SELECT_POCKET;
		public const short Aim = PoolRoomMessageType.AIM;
		public const short ShotStart = PoolRoomMessageType.SHOT_START;
		public const short Shot = PoolRoomMessageType.SHOT;
		public const short ShotResult = PoolRoomMessageType.SHOT_RESULT;
		public const short GiveUp = PoolRoomMessageType.GIVE_UP;
		public const short ChatMessage = 52;
		public const short MatchSync = 60;
		public const short ServerControlCommand = 100;
	}

	/// <summary>
	/// The pool codes under the names of the older room states: w2s are sent by the client, w2c
	/// by the server.
	/// </summary>
	public static class PoolMessageTypes
	{
		public const short MSG_w2s_MATCH_READY = RoomMessageDataTypes.MatchStartConfirm;
		public const short MSG_w2s_TURN_START = RoomMessageDataTypes.TurnStartConfirm;
		public const short MSG_w2c_TURN_START = RoomMessageDataTypes.TurnStart;
		public const short MSG_w2s_RETURN_BALL = RoomMessageDataTypes.ReturnBall;
		public const short MSG_w2s_MOVE_BALL = RoomMessageDataTypes.MoveBall;
		public const short MSG_w2s_AIM = RoomMessageDataTypes.Aim;
		public const short MSG_w2s_SHOT_START = RoomMessageDataTypes.ShotStart;
		public const short MSG_w2s_SHOT = RoomMessageDataTypes.Shot;
		public const short MSG_w2s_GIVE_UP = RoomMessageDataTypes.GiveUp;
	}

	/// <summary>
	/// The framework's reserved room codes.
	/// </summary>
	public static class RoomMessageTypes
	{
		public static class Reserved
		{
			public const short LEAVE_ROOM = RoomMessageType.DISCONNECT;
		}
	}
}
