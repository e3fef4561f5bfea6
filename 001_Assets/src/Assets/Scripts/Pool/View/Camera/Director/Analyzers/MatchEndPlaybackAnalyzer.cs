/*
 * When a shot wins the match (OWNER_WIN or OPPONENT_WIN), adds a maximal-attractiveness following
 * cut for every POCKET event, with no filter on ball id, so each ball pocketed in that shot is
 * chased into its pocket. Any other result, or no result, gives no cuts.
 */
using System.Collections.Generic;

using Assets.Scripts.Pool.View.Camera.Director.Cuts;

using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Rules;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Physics.Framework;
using ShotData = Drarorel.Physics.Framework.ShotData;
using ShotResultState = Drarorel.Multiplayer.Rules.ShotResultState;

using UnityEngine;

namespace Assets.Scripts.Pool.View.Camera.Director.Analyzers
{
	internal class MatchEndPlaybackAnalyzer : AbstractPlaybackAnalyzer
	{
		private const float CUT_PRE_DURATION = 1.2f;
		private const float CUT_POST_DURATION = 1.0f;
		private float CUT_FADE_IN_DURATION = 0.3f;

		public MatchEndPlaybackAnalyzer(Match match, TurnType turnType) : base(match, turnType) { }

		protected override List<AbstractCameraCut> AnalyzeData(ShotData shData, ShotResultData shrData)
		{
			var cuts = new List<AbstractCameraCut>();

			if (shData == null)
			{
				return cuts;
			}

			if (shrData == null || (shrData.State != ShotResultState.OWNER_WIN && shrData.State != ShotResultState.OPPONENT_WIN))
			{
				return cuts;
			}

			foreach (var eventData in shData.eventData)
			{
				if (eventData.EventType == ShotEventType.POCKET)
				{
					float time = eventData.Ticks / TICKS_PER_SECOND - CUT_PRE_DURATION;
					// A cut that would start before the replay's zero point gets no fade-in: a
					// pocket at 800 ticks gives 0.8 - 1.2 = -0.4 s.
					float fadeIn = time < 0.0f ? 0 : CUT_FADE_IN_DURATION;

					// The chase direction is the event's 2D velocity with Y mapped to Z,
					// normalised; the cut lasts 2.2 s.
					var followingCameraCut = new FollowingCameraCut((int)AbstractCameraCut.AttractivenessValues.Maximal, time, CUT_PRE_DURATION + CUT_POST_DURATION, fadeIn, eventData.BallId, new Vector3(eventData.Velocity.X, 0, eventData.Velocity.Y).normalized);
					cuts.Add(followingCameraCut);
				}
			}

			return cuts;
		}
	}
}
