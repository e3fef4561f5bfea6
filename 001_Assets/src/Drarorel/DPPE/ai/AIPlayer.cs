/*
 * Picks shots for a computer opponent and proposes cue-ball placements; Init must run before any
 * other call. GetFilteredShots resolves ball ids to actors and gathers candidates from every
 * registered calculator, or only from the break calculator in the break phase. It then lowers
 * ratings for unwanted types and by difficulty, keeps the top shots and perturbs their aim by
 * accuracy. The balls and cue fields are refreshed on each call and read afterwards by the aim
 * perturbation.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller.AI.Social;
using Assets.Scripts.Pool;
using Drarorel.DPPE.colliders;
using Drarorel.DPPE.scene;
using Drarorel.Multiplayer.Simulation;
using UnityEngine;
using Drarorel.Utilities;
using Drarorel.DPPE.math;
using Drarorel.DPPE.collisions;


namespace Drarorel.DPPE.ai
{
	public class AIPlayer : IAIPlayer
	{
		
	    private const float AIM_MAX_DEVIATION = 2.0f;
	    
		private AIProfile profile;
        /// <summary>
        /// Null when Init was called with hasCharacter false; Destroy checks for that.
        /// </summary>
        private AICharacter character;
	    private DPPEScene scene;
		private List<BaseShotAICalculator> calculators;
	    private BaseShotAICalculator breakCalculator;
        /// <summary>
        /// Starts as the game type's pockets and is replaced whenever a pockets list is passed to
        /// GetFilteredShots.
        /// </summary>
        private List<AIPocket> allPockets;
        private DPPEActor cue;
        private List<DPPEActor> balls;
        private AIShotSelector selector;
        
        
        public AIPlayer()
		{}
		
		public void Init(DPPEScene s, float accuracy, float difficulty, IList<int> shotPriorietes = null, bool hasCharacter = true)
		{
			scene = s;
		
			profile = new AIProfile ();
		    profile.Accuracy = accuracy;
		    // Scaled by 1000 to match the thousand-based Difficulty values the calculators assign;
		    // for example 0.45 becomes 450, the base value for a kick shot.
		    profile.ShotsDifficulty = difficulty * 1000f;
		
		    if (shotPriorietes != null)
		    {
		        for (int i = 0; i < shotPriorietes.Count; ++i)
		        {
		            profile.ShotsPriorities.Add((ShotType) shotPriorietes[i]);
		        }
		    }
		
		    allPockets = AIEnviromentFactory.PoketsFor(Pool.Model.Match.GameType);
		
		    selector = new AIShotSelector(profile);
			
			if (hasCharacter)
			{
	            character = new AICharacter();
	            character.PerceiveMatchStarted();
			}
				
			RegisterCalculators ();		
		}
		
		/// <summary>
		/// Registration order is the order in which each calculator's shots are appended. The break
		/// calculator is kept apart and used only in the break phase.
		/// </summary>
		private void RegisterCalculators()
		{
			calculators = new List<BaseShotAICalculator> ();			
            calculators.Add(new HopelessSaveShotAICalculator());
            calculators.Add(new DirectShotAICalculator());
			calculators.Add(new BankShotAICalculator());
			calculators.Add(new ComboShotAICalculator());
            calculators.Add(new KickShotAICalculator());
            calculators.Add(new DirectSimpleShotAICalculator());
			calculators.Add(new KickSimpleShotAICalculator());
            calculators.Add(new BreakBallClusterShotAICalculator());
            breakCalculator = new BreakShotAICalculator();
		}

	    /// <summary>
	    /// Tries balls starting at a random index and wrapping around, asking for a cue spot that
	    /// pots each one. It stops at the first ball whose paths to the chosen pocket and to the
	    /// cue spot are both clear; if none qualifies, the last computed spot is kept. With no
	    /// balls the spot stays at the origin. The result always passes through
	    /// AIHelper.GetNonCollidingPosition.
	    /// </summary>
	    public Multiplayer.Maths.Vector2i GetDecentCueBallPosition(List<int> balls, int cue, List<AIPocket> pockets = null, GamePhase phase = GamePhase.Default)
        {
	        Vector2Int position = Vector2Int.Zero;
	        Vector2Int target = Vector2Int.Zero;
	        DPPEActor cueActor = (scene.GetActor(cue) as DPPEActor);
                
            int count = balls.Count;
            
            AIHelper.SetMinMaxTableCorners();
            if (count > 0 || allPockets.Count == 0)
            {
                int index = Drarorel.Utilities.RandomUtil.NextInt32(0, balls.Count);
                for (int i = 0; i < count; i++)
                {
                    var selectedBall = scene.GetActor(balls[(index + i)%count]) as DPPEActor;
                    position = TryPlaceCueToStrikeBall(selectedBall, cueActor, out target);
                    if (AIHelper.HasCleanWayToPoint(scene, selectedBall, selectedBall.Position, target, true)
                        && AIHelper.HasCleanWayToPoint(scene, selectedBall, selectedBall.Position, position, true)
                        )
                        break;
                }
            }
            else if (count > 0)
            {
                position = (scene.GetActor(balls[Drarorel.Utilities.RandomUtil.NextInt32(0, balls.Count)]) as DPPEActor).Position;
            }

            return AIHelper.GetNonCollidingPosition(scene, cueActor, position).ToVector2i();
        }

	    /// <summary>
	    /// Puts pockets with a clear path from the ball first and aims at the first of them. It
	    /// then looks for a pocket whose line through the ball leaves room behind it: the distance
	    /// to the border in that direction, or to a nearer ball hit, minus 500. Under 625 the
	    /// pocket is skipped, and over 1250 the room is capped. For example, a border distance of
	    /// 1400 gives 900 as the upper argument. If no pocket has room, the first pocket with 1250
	    /// stands.
	    /// </summary>
	    private Vector2Int TryPlaceCueToStrikeBall(DPPEActor aTargetBall, DPPEActor cueBall, out Vector2Int targetPocketPosition)
	    {
	        //pick closest pocket to ball
	        var pockets = AIHelper.ClosestPockets(aTargetBall.Position);
	        var closestPockets = new List<AIPocket>();
	        for (int i = 0; i < pockets.Count; ++i)
	        {
	            if (AIHelper.HasCleanWayToPoint(scene, aTargetBall, aTargetBall.Position, pockets[i].Position, true))
	            {
	                closestPockets.Add(pockets[i]);
	            }
	        }

	        // Drains the list returned by ClosestPockets, appending pockets without a clear path
	        // after the clear ones in their original order.
	        while (pockets.Count > 0)
	        {
	            if (!closestPockets.Contains(pockets[0]))
	            {
	                closestPockets.Add(pockets[0]);
	            }
	            pockets.Remove(pockets[0]);
	        }

	            targetPocketPosition = closestPockets[0].Position;
	            var position = AIHelper.CueBallPositionToPutABallInAPocket(aTargetBall.Position, targetPocketPosition, 500, 1250);

                var maxRange = 0;
	            //figure intersection trajectory ray with first bounce
	            for (int i = 0; i < closestPockets.Count; ++i)
	            {
	                // Mirrors the pocket through the ball to point away from it, the side the cue
	                // ball must come from.
	                var rayHitPoint = AIHelper.GetPointOnTableBoarderInDirection(aTargetBall.Position,
	                    aTargetBall.Position + (aTargetBall.Position - closestPockets[i].Position));
	                var collision = AIHelper.GetClosestBallHit(scene, cueBall, aTargetBall.Position, rayHitPoint);
	                if (collision != null && Vector2Int.Distance(collision.ContactPoint, aTargetBall.Position) < Vector2Int.Distance(rayHitPoint, aTargetBall.Position))
	                {
	                    rayHitPoint = collision.ContactPoint;
	                }

	                maxRange = Vector2Int.Distance(aTargetBall.Position, rayHitPoint) - 500;

	                if (maxRange < 625)
	                {
	                    continue;
	                }
	                else if (maxRange > 1250)
	                {
	                    maxRange = 1250;
	                }

	                targetPocketPosition = closestPockets[i].Position;
	                position = AIHelper.CueBallPositionToPutABallInAPocket(aTargetBall.Position, targetPocketPosition, 500, maxRange);
	                break;
	            }
            return position;

	    }

	    /// <summary>
	    /// Order matters: ratings are adjusted before the selector sorts, and aim noise touches
	    /// only the shots it keeps.
	    /// </summary>
	    public List<AIShot> GetFilteredShots(List<int> balls, int cue, List<AIPocket> pockets = null, GamePhase phase = GamePhase.Default)
		{
			var shots = ComputePossibleShots(balls, cue, pockets, phase);
            ApplyShotTypesPreferences(shots);
            ApplyDificultyPenalty(shots);
			return AccuracyModifier(selector.GetSelectedShots(shots));
		}
        
		private List<AIShot> ComputePossibleShots(List<int> balls, int cue, List<AIPocket> pockets = null, GamePhase phase = GamePhase.Default)
		{
            allPockets = pockets ?? allPockets;
		    
			this.balls = new List<DPPEActor>();
		    for (int i = 0; i < balls.Count; ++i)
		    {
		        this.balls.Add(scene.GetActor(balls[i]) as DPPEActor);
		    }
		    this.cue = scene.GetActor(cue) as DPPEActor;

		    // The break phase uses only the break calculator; every other phase asks all
		    // registered calculators.
		    return phase == GamePhase.Break ? GetBreakShot() : GetPossibleShots();
		}
        
		private List<AIShot> GetPossibleShots()
		{
		    var shots = new List<AIShot>();
		    for (int i = 0; i < calculators.Count; ++i)
		    {
                var calcShots = new List<AIShot>();

                calcShots = calculators[i].ComputeShot(scene, balls, allPockets, cue);
                for (int j = 0; j < calcShots.Count; ++j)
                {
                    shots.Add(calcShots[j]);
                }
		    }			
            return shots;
		}
        
		private List<AIShot> GetBreakShot()
		{
		    var shots = new List<AIShot>();
		    List<AIShot> breakShotCiculation = new List<AIShot>();
		    breakShotCiculation = breakCalculator.ComputeShot(scene, balls, allPockets, cue);
		    for (int i = 0; i < breakShotCiculation.Count; ++i)
		    {
		        shots.Add(breakShotCiculation[i]);
		    }
		    return shots;
		}
        
        /// <summary>
        /// Only membership counts, not position in the list. With any priorities set, a shot whose
        /// type is not listed has its Rating halved by integer division, so 901 becomes 450.
        /// </summary>
        private void ApplyShotTypesPreferences(List<AIShot> shots)
        {
            if (profile.ShotsPriorities.Count == 0)
                return;
                
            foreach (AIShot shot in shots)
            {
                int priorityIndex = profile.ShotsPriorities.IndexOf(shot.ExpectedType);
                if (priorityIndex < 0)
                {
                    shot.Rating /= 2;
                }
            }
        }
        
        private void ApplyDificultyPenalty(List<AIShot> shots)
        {
            foreach (AIShot shot in shots)
            {
                // Shots under the profile threshold lose 0.8 of their thousandth-scale difficulty,
                // others 0.4. Difficulty 400 under threshold 500 gives 0.68, so Rating 1000
                // becomes 680; difficulty 1000 over the threshold gives 0.6. Abs keeps the factor
                // positive for large difficulties.
                double penalty = profile.ShotsDifficulty > shot.Difficulty ?
                    Math.Abs(1 - (shot.Difficulty / 1000f) * 0.8) :
                    Math.Abs(1 - (shot.Difficulty / 1000f) * 0.4);
                    
                shot.Rating = (int)(shot.Rating * penalty);
            }
        }
        
        /// <summary>
        /// Profiles with accuracy 0.99 or more return the shots untouched.
        /// </summary>
        private List<AIShot> AccuracyModifier(List<AIShot> filteredShots)
        {
            if (1.0f - profile.Accuracy < 0.01)
            {
                return filteredShots;
            }
            
            // One random deviation is drawn per call and shared by every shot. Before scaling it
            // lies between -0.5 and 0.5. Below accuracy 0.3 it is pushed away from zero by 0.3
            // minus the accuracy, so at accuracy 0.1 its magnitude falls between 0.2 and 0.5. It
            // is then scaled by 1 minus the accuracy squared.
            double accuracyMod = Math.Max(0, 0.3 - profile.Accuracy);
            double devation = (1 - 2*accuracyMod)*RandomUtil.NextDouble() - (0.5 - accuracyMod);
            devation = (devation + Math.Sign(devation)*accuracyMod);
          
            // Scale deviation by profile accuracy
            devation = devation * (1.0f - profile.Accuracy*profile.Accuracy);
            
            // Scale max angle deviation by profile accuracy
            double maxAngle = AIM_MAX_DEVIATION * (1.5f - profile.Accuracy / 2.0f);

            int ballDistanceToTarget = 5000;
            int ballRadius = (cue.Collider as DPPECircleCollider).Radius;

            foreach (AIShot shot in filteredShots)
            {
                if (!shot.InfluencedByAccuracy)
                {
                    continue;
                }

                ballDistanceToTarget = AIHelper.GetDistance(cue.Position, shot.TargetPosition);
                // The offset shrinks with distance to the target and is capped at maxAngle; at
                // distance 0 the division gives infinity and the cap applies. It is multiplied by
                // 1000 and truncated for AngleAxis, so offsets under 0.001 cause no rotation.
                double angleOffset = Math.Min((0.6 * ballRadius) / ballDistanceToTarget, maxAngle);
                angleOffset *= devation;
                
                DPPEQuaternionInt rot = DPPEQuaternionInt.AngleAxis((int)(angleOffset*1000), Vector3Int.Up);
                Vector3Int direction = new Vector3Int(shot.Direction.X, shot.Direction.Y, 0);
                direction = rot * direction;
                shot.Direction.X = direction.X;
                shot.Direction.Y = direction.Y;
            }
            
            return filteredShots; 
        }
        
        public void Destroy()
        {
            if (character != null)
            {
                character.Destroy();
            }
        }

	}
}
