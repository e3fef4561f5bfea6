/*
 * Carries the outcome of one shot: who shot, who plays next and with which ball group, the result
 * state and status, the score change and total, skill-shot scores, pocketed balls and final ball
 * positions. Serialize and Deserialize use the same ten keys in the same order, so a field added
 * to one belongs in the other at the same place. State and Status are separate fields here and are
 * sent as they are, unlike RulesResult, where State follows from Status.
 */
using System;
using Drarorel.Collections;
using Drarorel.Multiplayer.SkillShots;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;
using ShotResultState = Drarorel.Multiplayer.Rules.ShotResultState;
using ShotResultStatus = Drarorel.Multiplayer.Rules.ShotResultStatus;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Messages
{
	// The game's global Ball component would hide the simulation ball here.
	using Ball = Drarorel.Multiplayer.Simulation.Ball;

	[Serializable]
	public class ShotResultData : Serializable
	{
		private long playerID;
		private long nextPlayerID;
		private BallTypes nextPlayerBallType;
		private ShotResultState state;
		private ShotResultStatus status;
		private long scoreDelta;
		private long score;
		private Collection<SkillShotScore> skillShots;
		private Collection<Ball> pocketedBalls;
		private Collection<Vector2i> finalPositions;
		
		/// <summary>
		/// Nothing is assigned here, so the three collections stay null and the ids and scores stay
		/// zero until they are set.
		/// </summary>
		public ShotResultData ()
		{
		}
		
		public long PlayerID {
			get { return playerID; }
			set { this.playerID = value; }
		}
		
		public long NextPlayerID {
			get { return nextPlayerID; }
			set { this.nextPlayerID = value; }
		}
		                             
		public BallTypes NextPlayerBallType {
			get { return nextPlayerBallType; }
			set { this.nextPlayerBallType = value; }
		}
		                             
		public ShotResultState State {
			get { return state; }
			set { this.state = value; }
		}
		                             
		public ShotResultStatus Status {
			get { return status; }
			set { this.status = value; }
		}
		                             
		public long ScoreDelta {
			get { return scoreDelta; }
			set { this.scoreDelta = value; }
		}
		                             
		public long Score {
			get { return score; }
			set { this.score = value; }
		}

		public Collection<SkillShotScore> SkillShots {
			get { return skillShots; }
			set { this.skillShots = value; }
		}
		
		public Collection<Ball> PocketedBalls {
			get { return pocketedBalls; }
			set { this.pocketedBalls = value; }
		}

		/// <summary>
		/// Where every ball stands after the shot, in ball order.
		/// </summary>
		public Collection<Vector2i> FinalPositions {
			get { return finalPositions; }
			set { this.finalPositions = value; }
		}

		public override void Deserialize (Parser parser)
		{
			playerID				= parser.ReadInt64 ("playerID");
			nextPlayerID			= parser.ReadInt64 ("nextPlayerID");
 			// Each enum is read through ReadEnum with its runtime type and cast back, so the type
 			// must match what Serialize wrote under the same key.
 			nextPlayerBallType		= (BallTypes) parser.ReadEnum (typeof (BallTypes), "nextPlayerBallType");
 			state					= (ShotResultState) parser.ReadEnum (typeof (ShotResultState), "state");
			status					= (ShotResultStatus) parser.ReadEnum (typeof (ShotResultStatus), "status");
			scoreDelta				= parser.ReadInt64 ("scoreDelta");
			score					= parser.ReadInt64 ("score");
			skillShots				= parser.ReadCollection<SkillShotScore> ("skillShots");
			pocketedBalls			= parser.ReadCollection<Ball> ("pocketedBalls");
			// The collection fields are reassigned to what the parser returns, not filled in
			// place.
			finalPositions			= parser.ReadCollection<Vector2i> ("finalPositions");
		}
		
		public override void Serialize (Builder builder)
		{
			builder.Write ("playerID", playerID);
			builder.Write ("nextPlayerID", nextPlayerID);
			builder.Write ("nextPlayerBallType", nextPlayerBallType);
			builder.Write ("state", state);
			builder.Write ("status", status);
			builder.Write ("scoreDelta", scoreDelta);
			builder.Write ("score", score);
			builder.Write ("skillShots", skillShots);
			builder.Write ("pocketedBalls", pocketedBalls);
			builder.Write ("finalPositions", finalPositions);
		}
	}
}
