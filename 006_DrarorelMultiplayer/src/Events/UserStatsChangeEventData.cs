/*
 * Carries a GameUserStats object as event data, written nested under key s and rebuilt with
 * Read<GameUserStats>; it is read-only, so only Deserialize sets it.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Principal;
using Drarorel.Multiplayer.Users;

namespace Drarorel.Multiplayer.Events
{
	/// <summary>
	/// Event that carries the player's updated statistics.
	/// </summary>
	[Serializable]
	public class UserStatsChangeEventData : Serializable, IEventData
	{
		private GameUserStats stats;

		public UserStatsChangeEventData() {}

		/// <summary>
		/// Null on a newly constructed instance until Deserialize runs.
		/// </summary>
		public GameUserStats Stats {
			get { return stats; }
		}

        public override void Deserialize(Drarorel.Serialization.Parser parser) {
			stats = parser.Read<GameUserStats>("s");
		}

        public override void Serialize(Drarorel.Serialization.Builder builder) {
			builder.Write("s", stats);
		}
	}
}
