/*
 * Adds pool-specific message codes to the room codes inherited from RoomMessageType. They cover
 * the match handshake, the turn and shot flow, giving up, and chat blocking. The static ToString
 * turns any code listed in its switch, whether inherited or added here, into its name. The added
 * codes sit in groups with gaps between them: 20–21, 25–32, 40 and 50–51.
 */
using Drarorel.Net;

namespace Drarorel.Multiplayer.Rooms.Messages
{
	public class PoolRoomMessageType : RoomMessageType
	{
		public const short MATCH_START_CONFIRM = 20;
		public const short HANDSHAKE_DONE = 21;

		public const short TURN_START = 25;
		public const short RETURN_BALL = 26;
		public const short MOVE_BALL = 27;
		public const short SELECT_POCKET = 28;
		public const short AIM = 29;
		public const short SHOT_START = 30;
		public const short SHOT = 31;
		public const short SHOT_RESULT = 32;

		public const short GIVE_UP = 40;

		public const short UNBLOCK_CHAT = 50;
		public const short BLOCK_CHAT = 51;

		public PoolRoomMessageType ()
		{
		}

		public static string ToString (short type)
		{
			// Each case label must be a distinct constant, so a new code that reuses a listed
			// value stops compilation. Codes named by no case get the default text.
			switch (type) {
					case UNDEFINED		: return "UNDEFINED";
					case CONNECT		: return "CONNECT";
					case DISCONNECT		: return "DISCONNECT";
					case DEPRECATED		: return "DEPRECATED";
					case TEXT			: return "TEXT";
					case USER_ROLE_CHANGED: return "USER_ROLE_CHANGED";

					case MATCH_START_REQUEST	: return "MATCH_START_REQUEST";
					case MATCH_START			: return "MATCH_START";
					case MATCH_END_REQUEST		: return "MATCH_END_REQUEST";
					case MATCH_END				: return "MATCH_END";
					case REMATCH				: return "REMATCH";
					case MATCH_START_CONFIRM	: return "MATCH_START_CONFIRM";
					case HANDSHAKE_DONE			: return "HANDSHAKE_DONE";

					case TURN_START		: return "TURN_START";
					case RETURN_BALL	: return "RETURN_BALL";
					case MOVE_BALL		: return "MOVE_BALL";
					case SELECT_POCKET	: return "SELECT_POCKET";
					case AIM			: return "AIM";
					case SHOT_START		: return "SHOT_START";
					case SHOT			: return "SHOT";
					case SHOT_RESULT	: return "SHOT_RESULT";

					case GIVE_UP		: return "GIVE_UP";

					case UNBLOCK_CHAT		: return "UNBLOCK_CHAT";
					case BLOCK_CHAT			: return "BLOCK_CHAT";

					default : return "(unknown message type)";
			}
		}
	}
}
