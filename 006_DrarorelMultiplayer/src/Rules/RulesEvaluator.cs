/*
 * Routes rule work for a match to the rule set registered for its game type, through a single
 * instance created on first access. Evaluate backs up the match's balls and then delegates;
 * ReturnBalls asks the rule set which balls go back on the table and then moves each one outward
 * until it clears every other ball in play. Carom and DrunkenCarom get separate RulesCarom
 * instances, so both types follow the same rules.
 */
using Drarorel.Multiplayer.Matches;
using Drarorel.Collections;
using Drarorel.Multiplayer.Game;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Simulation;
using System.Collections.Generic;
using Drarorel.Utilities;
using Drarorel.Multiplayer.Maths;
using System;

namespace Drarorel.Multiplayer.Rules
{
    // The game's global Ball component would hide the simulation ball here.
    using Ball = Drarorel.Multiplayer.Simulation.Ball;

    public class RulesEvaluator
    {
        /// <summary>
        /// Static and filled by the constructor through Init; since Init uses Dictionary.Add,
        /// calling Init again on the live instance throws ArgumentException for the game types
        /// already present.
        /// </summary>
        private static Dictionary<GameType, IRules> rules;
        private static RulesEvaluator instance;

        public static RulesEvaluator Instance
        {
            get { return instance ?? (instance = new RulesEvaluator()); }
        }

        public void Init()
        {
            rules.Add(GameType.EightBall, new Rules8BallSi());
            rules.Add(GameType.Pool9Ball, new Rules9Ball());
            rules.Add(GameType.Carom, new RulesCarom());
            rules.Add(GameType.DrunkenCarom, new RulesCarom());
        }

        private RulesEvaluator()
        {
            rules = new Dictionary<GameType, IRules>();
            Init();
        }

        public RulesResult Evaluate(Match match, long playerUserID, EventData[] collisions)
        {
            // The backup is taken on every call, before the rule set runs, even when no rule set
            // is found.
            match.BackupBalls();

            if (!rules.ContainsKey(match.GameType))
            {
                Logger.WriteError("Rules.Evaluator", string.Format("EVALUATE | Not found rules for type {0}", match.GameType));
            }

            // A missing game type is only logged; the dictionary indexer then throws
            // KeyNotFoundException, so callers get an exception rather than a null result.
            return rules[match.GameType].Evaluate(match, playerUserID, collisions);
        }

        public Collection<Ball> ReturnBalls(Match match)
        {
            if (!rules.ContainsKey(match.GameType))
            {
                Logger.WriteError("Rules.Evaluator", string.Format("RETURN BALLS | Not found rules for type {0}", match.GameType));
            }

            Collection<Ball> balls = rules[match.GameType].ReturnBalls(match);

            // A null or empty collection from the rule set is returned as is, with no position
            // checks.
            if (CollectionUtil.IsNotNullOrEmpty(balls))
            {
                for (int i = 0; i < balls.Count; i++)
                {
                    CheckAndRepairBallPosition(match, balls[i]);
                }
            }

            return balls;
        }

        /// <summary>
        /// Repeats attempts until the ball's spot is clear or 480 attempts have run. Each attempt
        /// tests the candidate position, the ball's position plus move, against every other ball in
        /// Normal state; on overlap it picks the next in-bounds candidate on a spiral, and only
        /// once a candidate is clear is move added to the ball's position.
        /// </summary>
        private void CheckAndRepairBallPosition(Match match, Ball ball)
        {
            var isPositionFree = true;
            var tryCnt = 0;
            var distanceSquared = 0f;
            Ball otherBall;
            var radius = 0;
            var angle = 0;
            var move = new Vector2i(0, 0);
            do
            {
                isPositionFree = true;
                ++tryCnt;
                //Checks active balls for collusion
                for (int i = 0; i < match.Balls.Length; i++)
                {
                    otherBall = match.Balls[i];

                    if (otherBall.State.Equals(BallState.Normal) && !ball.ID.Equals(otherBall.ID))
                    {
                        distanceSquared = ((otherBall.Position.X - (ball.Position.X + move.X)) * (otherBall.Position.X - (ball.Position.X + move.X)) + (otherBall.Position.Y - (ball.Position.Y + move.Y)) * (otherBall.Position.Y - (ball.Position.Y + move.Y)));
                        // Two centres overlap when closer than 1.2 ball diameters, compared
                        // squared to avoid a square root. With a diameter of 100, any distance
                        // under 120, so a squared value under 14400, counts as a collision.
                        if (distanceSquared < match.Table.BallDiameter * 1.2f * (match.Table.BallDiameter * 1.2f))
                        {
                            isPositionFree = false;
                            break;
                        }
                    }
                }
                //Move the ball if was collusion
                if (!isPositionFree)
                {
                    //We try find a new position
                    do
                    {
                        // Candidates step 30 degrees round a ring and the radius grows by 100 each
                        // time the angle wraps to 0, giving 12 points per ring: radius 100 at 30,
                        // 60 … 330, 0 degrees, then radius 200 at 30. The factor 0.01745329
                        // converts degrees to radians. Candidates outside the inner table bounds
                        // are skipped here without using up an attempt.
                        if (angle == 0)
                        {
                            radius = radius + 100;
                        }

                        angle = (angle + 30) % 360;

                        move.X = (int)(radius * Math.Cos(angle * 0.01745329));
                        move.Y = (int)(radius * Math.Sin(angle * 0.01745329));
                    }
                    // Repeat while the ball is outside the boundary
                    while (!(ball.Position.X + move.X >= match.Table.InnerMinX && ball.Position.X + move.X <= match.Table.InnerMaxX && ball.Position.Y + move.Y >= match.Table.InnerMinY && ball.Position.Y + move.Y <= match.Table.InnerMaxY));
                }
                else
                {
                    ball.Position.X = ball.Position.X + move.X;
                    ball.Position.Y = ball.Position.Y + move.Y;
                }
            }
            //It's true if the ball collusion and try cnt less as 480                    
            while (!isPositionFree && tryCnt < 480);

            // If the last attempt still collided, move was never applied and the ball keeps its
            // original position.
            if (tryCnt >= 480)
            {
                Logger.WriteError("RulesEvaluator.CheckAndRepairBallPosition", "tryCnt reached 480");
            }
        }
    }
}
