/*
 * Records when each match milestone was reached, plus the opponent kind, and turns that kind into
 * a lowercase label.
 */
using System;

namespace Assets.Scripts.Pool.Model
{
	public class MatchAnaliticsData
	{
		public DateTime EnterMatchLobby;
		public DateTime ShotStart;
		public DateTime PhxComputed;
		public DateTime ShotResultCame;
		public DateTime PlaybackFinished;
		public DateTime TurnStartConfirmed;
		public DateTime TutorialStartTime;
		public PlayerType OpponentType;

		public enum PlayerType
		{
			Random,
			Friend,
			AI
		}

		/// <summary>
		/// Maps the three enum values to "ai", "friend" and "random"; any other value cast to
		/// PlayerType gives an empty string.
		/// </summary>
		public string GetMatchTypeSt2 ()
		{
			if (OpponentType == PlayerType.AI) {
				return "ai";
			}
			if (OpponentType == PlayerType.Friend) {
				return "friend";
			}
			if (OpponentType == PlayerType.Random) {
				return "random";
			}
			return string.Empty;
		}
	}
}
