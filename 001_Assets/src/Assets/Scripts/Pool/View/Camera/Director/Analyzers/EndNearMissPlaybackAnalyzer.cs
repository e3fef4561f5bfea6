/*
 * Produces pocket-side cuts when the game's key ball (8 in eight-ball, 9 in nine-ball) ends near a
 * pocket or hits a cushion near one. It first tests the ball's final position against every pocket
 * trigger; only when that gives no cut does it walk the ball's LIMITCOL events and test its
 * position at each event's time. Other game types and a missing shot give no cuts.
 */
using System.Collections.Generic;

using Assets.Scripts.Pool.View.Camera.Director.Cuts;

using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Rules;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Physics.Framework;
using ShotData = Drarorel.Physics.Framework.ShotData;

namespace Assets.Scripts.Pool.View.Camera.Director.Analyzers
{
	internal class EndNearMissPlaybackAnalyzer : AbstractPlaybackAnalyzer
	{
		private const float CUT_FADE_IN_DURATION = 0.25f;
		private const float CUT_PRE_DURATION = 1.25f;
		private const float CUT_POST_DURATION = 1.0f;
		private const int ATTRACTIVITY = 1000;

		/// <summary>
		/// Threshold in ball radii measured from the ball's surface to the pocket edge.
		/// </summary>
		float nearPocketDistanceInHalfBalls = 3.0f;

		public EndNearMissPlaybackAnalyzer(Match match, TurnType turnType) : base(match, turnType) { }

		protected override List<AbstractCameraCut> AnalyzeData(ShotData shData, ShotResultData shrData)
		{
			var cuts = new List<AbstractCameraCut>();

			if (shData == null)
			{
				return cuts;
			}

			int balldId;
			switch (match.GameType)
			{
				case GameType.EightBallPool:
					balldId = 8;
					break;
				case GameType.NineBallPool:
					balldId = 9;
					break;
				default:
					return cuts;
			}

			var ballRadius = Pool.Model.Physics.GetBallRadius(balldId);

			var ballTravelDistances = BallsTravelDistance(shData.simData, shData.frameCounts);
			var nearMissCutTime = CUT_PRE_DURATION + CUT_POST_DURATION;

			// Exact comparison: a ball whose last position equals its first is treated as not
			// having moved.
			if (ballTravelDistances[balldId] != 0.0f) /* if it moved */
			{
				var ballPositions = this.BallsFinalPositions(shData.simData, shData.frameCounts);

				int i = 0;
				foreach (var pocket in Pool.Model.Physics.Physics.GetTriggerData())
				{
					// Gap between ball surface and pocket edge: centre distance minus pocket
					// radius minus ball radius.
					var pocketDistance = DistanceFromPocket(pocket, ballPositions[balldId]) - ballRadius;
					if (pocketDistance <= nearPocketDistanceInHalfBalls * ballRadius)
					{
						// The cut starts CUT_PRE_DURATION before the ball's last frame: a last
						// frame at 4500 ticks gives 4.5 - 1.25 = 3.25 s, and the cut lasts 2.25 s.
						float time = (this.TicksOfLastFrame(shData.simData, shData.frameCounts, balldId) / TICKS_PER_SECOND) - CUT_PRE_DURATION;
						// i is the pocket's position in the GetTriggerData sequence and is passed
						// as the pocket number.
						cuts.Add(new FromPocketCameraCut(ATTRACTIVITY, time, nearMissCutTime, CUT_FADE_IN_DURATION, i, balldId));
					}
					i++;
				}
			}

			// Cuts for a resting near-miss take precedence; cushion-based cuts are searched only
			// when none was found.
			if (cuts.Count > 0)
			{
				return cuts;
			}

			foreach (var eventData in shData.eventData)
			{
				if (eventData.EventType == ShotEventType.LIMITCOL && eventData.BallId == balldId)
				{
					int i = 0;
					foreach (var pocket in Pool.Model.Physics.Physics.GetTriggerData())
					{
						// The ball's position at the moment of the cushion hit, taken from its
						// frames via BallPositionInTicks.
						var pocketDistance = DistanceFromPocket(pocket, BallPositionInTicks(shData.simData, shData.frameCounts, eventData.BallId, eventData.Ticks)) - ballRadius;
						if (pocketDistance <= nearPocketDistanceInHalfBalls * ballRadius)
						{
							float time = eventData.Ticks / TICKS_PER_SECOND - CUT_PRE_DURATION;
							cuts.Add(new FromPocketCameraCut(ATTRACTIVITY, time, nearMissCutTime, CUT_FADE_IN_DURATION, i, balldId));
						}
						i++;
					}
				}
			}

			return cuts;
		}
	}
}
