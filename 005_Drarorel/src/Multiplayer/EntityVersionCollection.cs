/*
 * Carries two version numbers, one for the game and one for its settings. It writes them under the
 * names game and gameSettings, and Deserialize reads them back under the same names.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer
{
	public class EntityVersionCollection : Serializable
	{
		private int game;
		private int gameSettings;

		public EntityVersionCollection()
		{ }

		public EntityVersionCollection(int gameVersion, int gameSettingsVersion)
		{
			game = gameVersion;
			gameSettings = gameSettingsVersion;
		}
		public int Game
		{
			get { return game; }
		}
		public int GameSettings
		{
			get { return gameSettings; }
		}
		public override void Serialize(Builder builder)
		{
			builder.Write("game", game);
			builder.Write("gameSettings", gameSettings);
		}
		public override void Deserialize(Parser parser)
		{
			game = parser.ReadInt32("game");
			gameSettings = parser.ReadInt32("gameSettings");
		}
	}
}
