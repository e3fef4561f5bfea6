namespace Drarorel.Multiplayer.Rooms.Messages
{
	/// <summary>
	/// The codes the room message state manager checks before a command runs.
	/// </summary>
	public static class RoomMsgType
	{
		public const short MATCH_START_PLAY = Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MatchStart;
		public const short MATCH_HANDSHAKE_DONE = Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.HandshakeDone;
		public const short MATCH_MOVE_CUE_BALL = Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.MoveBall;
		public const short MATCH_CUE_AIM = Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.Aim;
	}
}
