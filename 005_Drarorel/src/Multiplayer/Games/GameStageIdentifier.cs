/*
 * Value type naming a stage within a game by a numeric game id and a string stage id, written and
 * read under the keys gameID and stageID.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Games
{
	#region GameStageIdentifier

	public struct GameStageIdentifier : ISerializable
	{
		private int gameID;
		private string stageID;

		public GameStageIdentifier(int gameID, string stageID)
		{
			this.gameID = gameID;
			this.stageID = stageID;
		}

		public int GameID
		{
			get { return this.gameID; }
		}

		public string StageID
		{
			get { return this.stageID; }
		}

		public void Serialize(Builder builder)
		{
			builder.Write("gameID", this.gameID);
			builder.Write("stageID", this.stageID);
		}

		/// <summary>
		/// Changes this copy in place, where the default struct holds 0 and null.
		/// </summary>
		public void Deserialize(Parser parser)
		{
			this.gameID = parser.ReadInt32("gameID");
			this.stageID = parser.ReadString("stageID", false);
		}
	}

	#endregion
}
