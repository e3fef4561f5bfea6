/*
 * Supplies a last-resort shot typed as a wrong-ball foul. If any ball is active, it aims straight
 * at the centre of a randomly chosen active one; otherwise it builds a default shot with no target
 * ball. Every shot here gets rating 110 and force 3000.
 */
using Drarorel.Multiplayer.Simulation;
using Drarorel.DPPE.scene;
using Drarorel.DPPE.math;
using System;
using System.Collections.Generic;

namespace Drarorel.DPPE.ai
{
    public class HopelessSaveShotAICalculator : BaseShotAICalculator
    {
        public HopelessSaveShotAICalculator()
        {
            this.shotType = ShotType.FaulWrongBall;
        }
        
        public override List<AIShot> ComputeShot(DPPEScene s, List<DPPEActor> balls, List<AIPocket> pockets, DPPEActor cue)
        {
            base.ComputeShot(s, balls, pockets, cue);

            List<AIShot> result = new List<AIShot>();

            if(!balls.Exists(b => b.IsActive))
            {
                // With no active ball, the default shot aims the cue from its position toward
                // Vector2Int.Zero.
                result.Add(this.DefaultShot());
            } else
            {
                System.Random rnd = new System.Random();
                DPPEActor ball;
                int count;
                // At least one ball is active here, so this loop ends.
                do
                {
                    // Next(0, Count) returns 0 to Count-1, so every ball can be drawn, and
                    // inactive draws are simply retried.
                    count = rnd.Next(0, balls.Count);
                    ball = balls[count];
                } while (!ball.IsActive);

                AIShot shot = this.CreateAIShot(ball, ball.Position, 180, AIHelper.GetDistance(cue.Position, ball.Position));
                result.Add(shot);
            }


            return result;
        }

        private AIShot DefaultShot()
        {
            AIShot shot = new AIShot(this.shotType, null, true);
            shot.Direction = AIHelper.GetDirection(cue.Position, Vector2Int.Zero).ToVector2i();
            // Angle 180 and distance 1 are fixed inputs; this class's GetForce and ComputeRating
            // ignore them.
            shot.Force = this.GetForce(180, 1);
            shot.Rating = this.ComputeRating(180, 1);
            shot.Difficulty = BaseShotAICalculator.BaseDifficultyForShotType(this.shotType);

            return shot;
        }

        protected override int ComputeRating(float angle, int distance)
        {
            return 110;
        }

        protected override int GetForce(float angle, int distance)
        {
            return 3000;
        }
    }
}
