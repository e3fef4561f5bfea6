/*
 * Adds one High-attractiveness cut for every object ball pocketed in the shot, centred on the
 * moment it drops. The cut's style is picked at random per event, from a view out of the pocket
 * opposite, a chase behind the ball, or a wide overview. Its timing starts CUT_PRE_DURATION before
 * the pocket event and runs 2.25 s in all.
 */
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.Pool.View.Camera.Director.Cuts;

using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Rules;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Physics.Framework;
using ShotData = Drarorel.Physics.Framework.ShotData;
using Drarorel.Utilities;

namespace Assets.Scripts.Pool.View.Camera.Director.Analyzers
{
	internal class PocketedBallPlaybackAnalyzer : AbstractPlaybackAnalyzer
	{
		private const float CUT_FADE_IN_DURATION = 0.4f;
		private const float CUT_PRE_DURATION = 1.25f;
		private const float CUT_POST_DURATION = 1.0f;

		public PocketedBallPlaybackAnalyzer(Match match, TurnType turnType) : base(match, turnType) { }

		protected override List<AbstractCameraCut> AnalyzeData(ShotData shData, ShotResultData shrData)
		{
			var cuts = new List<AbstractCameraCut>();

			if (shData == null)
			{
				return cuts;
			}

			foreach (var eventData in shData.eventData)
			{
				if (eventData.EventType == ShotEventType.POCKET && eventData.BallId != 0) // Only if a ball was pocketted on a ball different from cue.
				{
					// A pocket at 3000 ticks gives a start of 3.0 - 1.25 = 1.75 s.
					float time = eventData.Ticks / TICKS_PER_SECOND - CUT_PRE_DURATION;
					// Cuts starting before zero (pocket within the first 1.25 s) get half the
					// fade-in, 0.2 s instead of 0.4 s.
					float fadeIn = time < 0.0f ? CUT_FADE_IN_DURATION / 2 : CUT_FADE_IN_DURATION;

					// Each value 0 to 2 maps to one style; any other value leaves cut null and
					// nothing is added.
					var type = RandomUtil.NextInt32(0, 2);
					AbstractCameraCut cut = null;
					switch (type)
					{
						case 0:
							// For a POCKET event, PairId is passed where the cut expects a pocket
							// number.
							cut = new FromOppositePocketCameraCut((int)AbstractCameraCut.AttractivenessValues.High, time, CUT_PRE_DURATION + CUT_POST_DURATION, fadeIn, eventData.PairId, eventData.BallId);
							break;
						case 1:
							cut = new FollowingCameraCut((int)AbstractCameraCut.AttractivenessValues.High, time, CUT_PRE_DURATION + CUT_POST_DURATION, fadeIn, eventData.BallId, new UnityEngine.Vector3(eventData.Velocity.X, 0, eventData.Velocity.Y).normalized);
							break;
						case 2:
							cut = new OverviewCameraCut((int)AbstractCameraCut.AttractivenessValues.High, time, CUT_PRE_DURATION + CUT_POST_DURATION, fadeIn, eventData.PairId, eventData.BallId);
							break;
					}
					if (cut != null)
					{
						cuts.Add(cut);
					}
				}
			}

			return cuts;
		}
	}
}
