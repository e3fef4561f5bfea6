/*
 * Holds the play parameters of a stage: game type, shot time, aim line length, score boost, and
 * the table and lobby strings. From outside the values are read-only, and only Deserialize sets
 * them, reading the same six keys that Serialize writes.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Game
{
	public class StageSettings : ISerializable
	{
	    private GameType gameType;
        private short shotTime;
	    private float aimLineLength;
        private int scoreBoost;
        private string table;
        private string lobby;

	    public StageSettings ()
		{
		}

	    public GameType GameType
	    {
	        get { return gameType; }
	    }

	    public short ShotTime
	    {
	        get { return shotTime; }
	    }

	    public float AimLineLength
	    {
	        get { return aimLineLength; }
	    }

	    public int ScoreBoost
	    {
	        get { return scoreBoost; }
	    }

	    public string Table
	    {
	        get { return table; }
	    }

	    public string Lobby
	    {
	        get { return lobby; }
	    }

        public void Serialize (Builder builder)
		{
		    builder.Write("gameType", gameType);
		    builder.Write("shotTime", shotTime);
            builder.Write("aimLineLength", aimLineLength);
            builder.Write("scoreBoost", scoreBoost);
            builder.Write("table", table);
            builder.Write("lobby", lobby);
		}


		public void Deserialize (Parser parser)
        {
            // The enum is read as an object and cast back, and its key must match the one
            // Serialize writes.
            gameType = (GameType)parser.ReadEnum(typeof(GameType), "gameType");
            shotTime = parser.ReadInt16("shotTime");
            aimLineLength = parser.ReadSingle("aimLineLength");
            scoreBoost = parser.ReadInt32("scoreBoost");
            table = parser.ReadString("table", false);
            lobby = parser.ReadString("lobby", false);
        }
	}
}
