/*
 * Proposes a deliberately missed pot, used only when the list holds exactly one ball and BallUtil
 * reports it as Fake; otherwise the result is empty. The aim point is pushed off the pocket by a
 * random amount along one axis. The shot is flagged as not influenced by accuracy, and its force
 * is halved when the whole route is short. Its rating uses a 2000 scale instead of 1000.
 */
using Drarorel.Multiplayer.Simulation;
using Drarorel.DPPE.scene;
using Drarorel.DPPE.math;
using System;
using System.Collections.Generic;
using Drarorel.Utilities;

namespace Drarorel.DPPE.ai
{
    public class FailToPocketLastBallShotAICalculator : BaseShotAICalculator
    {
        public FailToPocketLastBallShotAICalculator()
        {
            this.shotType = ShotType.FailToPocketLastBall;
        }
        
        public override List<AIShot> ComputeShot(DPPEScene s, List<DPPEActor> balls, List<AIPocket> pockets, DPPEActor cue)
        {
            base.ComputeShot(s, balls, pockets, cue);

            List<AIShot> result = new List<AIShot>();
            int prevRating = 0;
            // The table diagonal, derived from the pocket positions, sets the threshold for a
            // short, tricky route.
            int tableDiag = AIHelper.GetTableDiagonal(pockets);

            if (balls.Count == 1 && BallUtil.GetBallTypeByID(balls[0].ID) == BallTypes.Fake)
            {
                // hope no more fake balls would appear during atempt to fail one
                for (int i = 0; i < balls.Count; i++)
                {
                    for (int j = 0; j < pockets.Count; j++)
                    {
                        DPPEActor ball = balls[i];
                        Vector2Int pocket = pockets[j].Position;

                        // Route length is cue-to-ball plus ball-to-pocket; tricky means shorter
                        // than a third of the diagonal.
                        int distance = Vector2Int.Distance(cue.Position, ball.Position) + Vector2Int.Distance(ball.Position, pocket);

                        bool tricky = distance < tableDiag / 3f;

                        Vector2Int pocketNormal = ball.Position - pocket;
                        // The larger component is zeroed, so the offset runs along the axis where
                        // ball and pocket are closer. For example, ball minus pocket (3000, 1000)
                        // becomes (0, 1000) and then (0, 1), moving the aim point randomMul units
                        // in +Y. On a tie, Y is zeroed.
                        if(Math.Abs(pocketNormal.X) > Math.Abs(pocketNormal.Y))
                        {
                            pocketNormal.X = 0;
                        } else
                        {
                            pocketNormal.Y = 0;
                        }
                        pocketNormal = ClampToSignedOne(pocketNormal);

                        // The starting 500 is always replaced by one of the two draws; the tricky
                        // case uses the narrower bounds 875 and 1000.
                        var randomMul = 500;
                        if (tricky)
                        {
                            randomMul = RandomUtil.NextInt32(875, 1000);
                        } else
                        {
                            randomMul = RandomUtil.NextInt32(875, 1250);
                        }

                        // If ball and pocket share a position, the normal stays zero and the aim
                        // point is the pocket itself.
                        pocket = pocket + pocketNormal * randomMul;

                        var ghostBall = AIHelper.GetBallHitPositionToPocket(ball.Position, pocket);
                        float angle = AIHelper.GetAngleBetweenHitAndPocket(cue.Position, ghostBall, pocket);
                        
                        if(angle < MinAngle)
                        {
                            continue;
                        }
                        
                        if (!AIHelper.HasCleanWayToPoint(this.scene, cue, cue.Position, ghostBall, false))
                        {
                            continue;
                        }
                        
                        AIShot shot = this.CreateAIShot(ball, ghostBall, angle, distance);
                        shot.InfluencedByAccuracy = false;

                        if(tricky)
                        {
                            shot.Force /= 2;
                        }

                        // A shot is kept only when it beats every earlier kept shot, so the last
                        // entry is the best.
                        if (shot.Rating > prevRating)
                        {
                            result.Add(shot);
                            prevRating = shot.Rating;
                        }
                    }
                }
            }

            return result;
        }

        protected override int ComputeRating(float angle, int distance)
        {
            float angle01 = (angle - MinAngle) / (180 - MinAngle);

            float goodAngleK = 1f;

            if (angle < BadAngle)
            {
                goodAngleK = (angle - MinAngle) / (BadAngle - MinAngle);
            }

            float distancek = Clamp01((float)(1500) / (float)distance);

            // Same weights as a direct shot but multiplied by 2000, doubling what the same angle
            // and distance would score there.
            return (int)((0.6f * distancek + 0.4f * angle01 * goodAngleK) * 2000f);
        }

        /// <summary>
        /// Reduces each component to its sign: positive becomes 1, negative becomes -1, and zero
        /// stays zero.
        /// </summary>
        private Vector2Int ClampToSignedOne(Vector2Int vector)
        {
            if(vector.X > 0)
            {
                vector.X = 1;
            } else if (vector.X < 0)
            {
                vector.X = -1;
            }
            
            if (vector.Y > 0)
            {
                vector.Y = 1;
            }
            else if (vector.Y < 0)
            {
                vector.Y = -1;
            }

            return vector;
        }
    }
}
