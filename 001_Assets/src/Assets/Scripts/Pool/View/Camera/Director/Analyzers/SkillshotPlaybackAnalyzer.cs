/*
 * Finds pocketed object balls that reached the pocket after more than one contact and gives each a
 * Maximal-attractiveness cut in a random style. Events are walked in order while a per-ball
 * counter adds cushion hits and ball collisions. When the cue ball (id 0) hits a ball, the cue's
 * count at that moment is stored for that ball as requiredBallCollisions. On pocketing, the shot
 * qualifies when both that stored count and the ball's own count exceed 1. Both arrays are sized
 * by match.Balls.Length, so event ball ids must be below it.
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
	internal class SkillshotPlaybackAnalyzer : AbstractPlaybackAnalyzer
	{
		private const float CUT_FADE_IN_DURATION = 0.4f;
		private const float CUT_PRE_DURATION = 1.25f;
		private const float CUT_POST_DURATION = 1.0f;

		public SkillshotPlaybackAnalyzer(Match match, TurnType turnType) : base(match, turnType) { }

		protected override List<AbstractCameraCut> AnalyzeData(ShotData shData, ShotResultData shrData)
		{
			var cuts = new List<AbstractCameraCut>();

			if (shData == null)
			{
				return cuts;
			}

			// Example: cue hits a cushion (cue 1), then ball 3 (cue 2, ball 3 at 1, required[3] =
			// 2), ball 3 hits a cushion (2) and drops, so both counts exceed 1.
			var ballCollisionCounter = Enumerable.Repeat(0, match.Balls.Length).ToArray();
			var requiredBallCollisions = Enumerable.Repeat(0, match.Balls.Length).ToArray();

			foreach (var eventData in shData.eventData)
			{
				if (eventData.EventType == ShotEventType.LIMITCOL) // Ball hitted a border
				{
					// Only BallId is counted for a cushion hit.
					ballCollisionCounter[eventData.BallId]++;
				}
				if (eventData.EventType == ShotEventType.COLLISION)
				{
					ballCollisionCounter[eventData.BallId]++;
					ballCollisionCounter[eventData.PairId]++;
					// The cue's count already includes this collision, so a direct first hit
					// stores 1.
					if (eventData.BallId == 0)
					{
						requiredBallCollisions[eventData.PairId] = ballCollisionCounter[eventData.BallId];
					}
					if (eventData.PairId == 0)
					{
						// Same rule when the cue ball is reported as the pair rather than the
						// mover.
						requiredBallCollisions[eventData.BallId] = ballCollisionCounter[eventData.PairId];
					}
				}
				if (eventData.EventType == ShotEventType.POCKET && eventData.BallId != 0) // Only if a ball was pocketted on a ball different from cue.
				{
					bool skillShot = requiredBallCollisions[eventData.BallId] > 1 && ballCollisionCounter[eventData.BallId] > 1;
					if (skillShot)
					{
						float time = eventData.Ticks / TICKS_PER_SECOND - CUT_PRE_DURATION;
						// Starts before zero get half the fade-in, 0.2 s instead of 0.4 s.
						float fadeIn = time < 0.0f ? CUT_FADE_IN_DURATION / 2 : CUT_FADE_IN_DURATION;

						var type = RandomUtil.NextInt32(0, 2);
						AbstractCameraCut cut = null;
						switch (type)
						{
							case 0:
								cut = new FromOppositePocketCameraCut((int)AbstractCameraCut.AttractivenessValues.Maximal, time, CUT_PRE_DURATION + CUT_POST_DURATION, fadeIn, eventData.PairId, eventData.BallId);
								break;
							case 1:
								cut = new FollowingCameraCut((int)AbstractCameraCut.AttractivenessValues.Maximal, time, CUT_PRE_DURATION + CUT_POST_DURATION, fadeIn, eventData.BallId, new UnityEngine.Vector3(eventData.Velocity.X, 0, eventData.Velocity.Y).normalized);
								break;
							case 2:
								cut = new OverviewCameraCut((int)AbstractCameraCut.AttractivenessValues.Maximal, time, CUT_PRE_DURATION + CUT_POST_DURATION, fadeIn, eventData.PairId, eventData.BallId);
								break;
						}
						if (cut != null)
						{
							cuts.Add(cut);
						}
					}
				}
			}

			return cuts;
		}
	}
}
