/*
 * Carries the outcome of a match: its id, the players, and an optional collectible win and
 * wheel-of-fortune win. Serialize and Deserialize use the same four keys in the same order.
 */
using System;
using Drarorel.Collections;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Matches
{
	[Serializable]
	public class MatchEnd : Serializable
	{
		private string matchID;
		private Collection<MatchPlayer> players;
	    private Gambling.CollectibleWin winCollectible;
	    private Gambling.WheelOfFortune winWOF;

		public MatchEnd ()
		{
			// Starts with an empty player collection sized for two, which Deserialize replaces
			// with the parsed one.
			players = new Collection<MatchPlayer> (2);
		}


		public string MatchID
		{
			get { return matchID; }
			set { matchID = value; }
		}

		public Collection<MatchPlayer> Players
		{
			get { return players; }
			set { players = value; }
		}

		public Gambling.CollectibleWin WinCollectible
		{
			get { return winCollectible; }
			set { winCollectible = value; }
		}

		public Gambling.WheelOfFortune WinWOF
		{
			get { return winWOF; }
			set { winWOF = value; }
		}

		public override void Serialize (Builder builder)
		{
			builder.Write ("matchID", matchID);
            builder.Write("players", players);
			builder.Write ("winCollectible", winCollectible);
		    builder.Write("winWOF", winWOF);
		}

		public override void Deserialize (Parser parser)
		{
			matchID = parser.ReadString ("matchID", false);
			players = parser.ReadCollection<MatchPlayer> ("players");
			winCollectible = parser.Read<Gambling.CollectibleWin> ("winCollectible");
		    winWOF = parser.Read<Gambling.WheelOfFortune>("winWOF");
		}
	}
}
