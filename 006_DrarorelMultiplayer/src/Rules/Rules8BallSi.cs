/*
 * Applies eight-ball rules to the events of one shot and updates the shared Match in place.
 * Evaluate resets the per-shot counters through ShotStart and feeds each event to Collision.
 * Collision picks the handler for the shooter's phase: 0 for the open table, 1 for the shooter's
 * own group, 2 for the black. Evaluate then moves players between phases and leaves turn switching
 * and the winner to ShotEnd. Each handler returns a status, and assigning it to TurnResult.Status
 * sets TurnResult.State, which later events and ShotEnd read.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Simulation;

namespace Drarorel.Multiplayer.Rules
{
	// The game's global Ball component would hide the simulation ball here.
	using Ball = Drarorel.Multiplayer.Simulation.Ball;

	public class Rules8BallSi : IRules
	{
		public Rules8BallSi ()
		{
		}
		
		public RulesResult Evaluate (Match match, long playerUserID, EventData[] collisions)
		{
			// This must run first, since it replaces TurnResult and zeroes the counters that the
			// handlers and the checks below read.
			match.ShotStart ();
			// The phase is read once, before any event, so the branch after the loop follows the
			// phase the shot started in.
			int currentPhase = match.Players [match.OnTurn].CurrentGamePhase;

			for (int i = 0; i < collisions.Length; i++) {
				// A handler that ignores an event returns the current status, so this assignment
				// then changes nothing.
				match.TurnResult.Status = Collision (match, collisions [i]);
				
				// A loss stops evaluation and skips the remaining events. A win does not, so a
				// later event in the same shot can still turn Won into Lost.
				if (match.TurnResult.State == ShotResultState.Lost) {
					return ShotEnd (match);
				}
			}

			if (currentPhase == 0) {
				// Phase0_OpenTable sets both players' groups in one step, so once player 0 has a
				// group both players move to phase 1.
				if (match.Players [0].BallType != BallTypes.Unknown) {
					match.Players [0].ChangePlayerPhase (1);
					match.Players [1].ChangePlayerPhase (1);
				}
				
				// If the shooter was credited with nothing and no object ball touched a cushion,
				// the cushion foul overwrites whatever status the events left.
				if (match.Players [match.OnTurn].BallSunkCount == 0 && match.CushionCollisionCount == 0)
					match.TurnResult.Status = ShotResultStatus.F_ObjectBallDidntHitCushion;
			} else if (currentPhase == 1) {
				// Each player whose whole group is down, shooter or not, moves to phase 2 with
				// Black as their group. For example, a solids player who sinks the last solid
				// starts the next turn in phase 2.
				for (int i = 0; i <= 1; i++) {
					if (match.AllPlayersBallsPocketed_8Ball (i))
						match.Players [i].ChangePlayerPhaseBallSet (2, BallTypes.Black);
				}
		                
			} else if (currentPhase == 2 &&
					match.Players [match.OnWait].CurrentGamePhase == 1 &&
					match.AllPlayersBallsPocketed_8Ball (match.OnWait)) {
		                
				// A phase-2 shooter is not credited for the opponent's balls, so the waiting
				// player's phase is advanced here once their group is down.
				match.Players [match.OnWait].ChangePlayerPhaseBallSet (2, BallTypes.Black);
			}

			return ShotEnd (match);
		}

		/// <summary>
		/// After a foul a pocketed cue ball goes back to (0, 0) for the opponent's ball in hand;
		/// object balls stay down. The list is empty when nothing comes back.
		/// </summary>
		public Collection<Ball> ReturnBalls (Match match)
		{
			// This reads the TurnResult left by Evaluate for the same shot, so it runs after
			// Evaluate. Only the ball at index 0 is examined.
			Collection<Ball> returnedBalls = new Collection<Ball> ();

			if (match.TurnResult.State == ShotResultState.Foul && match.Balls [0].State == BallState.Pocketed) {
				match.Balls [0].Set (0, 0);
				match.Balls [0].Return ();
				returnedBalls.Add (match.Balls [0]);
			}

			return returnedBalls;
		}

		public ShotResultStatus Collision (Match match, EventData ballRecord)
		{
			// An event naming a ball outside Balls, or arriving with no Balls at all, is ignored
			// by returning the current status.
			if (!HasBall (match, ballRecord.BallId))
				return match.TurnResult.Status;

			// In a ball contact, PairId is a second ball that the handlers use to index Balls, so
			// it is checked too. In a pocket event, PairId is the pocket.
			if (ballRecord.EventType == ShotEventType.BallCollision && !HasBall (match, ballRecord.PairId))
				return match.TurnResult.Status;

			switch (match.Players [match.OnTurn].CurrentGamePhase) {
					//Colored Balls BLOCK-1
				case 0:
					return Phase0_OpenTable (match, ballRecord);
		            
					//Solid/Pleice BLOCK-2
				case 1:
					return Phase1_ObjectBall (match, ballRecord);
		            
					//Black Ball BLOCK-3
				case 2:
					return Phase2_BlackBall (match, ballRecord);
		            
				// A phase outside 0–2 gives None, which also sets State to None.
				default:
					return ShotResultStatus.None;
			}
		}

		private static bool HasBall (Match match, int ballId)
		{
			// With 16 balls, for example, ids 0 to 15 pass, and -1 or 16 fail.
			return match.Balls != null && ballId >= 0 && ballId < match.Balls.Length;
		}
		
		public RulesResult ShotEnd (Match match)
		{
			// The credited balls are added to the streak first. A clean miss adds 0 and leaves the
			// streak as it was; only a foul or a loss below resets it.
			match.Players [match.OnTurn].PocketedBallsInRow = match.Players [match.OnTurn].PocketedBallsInRow + match.Players [match.OnTurn].BallSunkCount;
		                
			// Setting C_PocketNothing makes State CorrectTerminateTurn, so the foul block below
			// cannot also switch. For example, a solids player who sinks only a stripe gets
			// C_PocketBall from the handler, but with a credited count of 0 it becomes
			// C_PocketNothing and the turn passes.
			if (match.Players [match.OnTurn].BallSunkCount == 0 && match.TurnResult.State != ShotResultState.Foul) {
				match.TurnResult.Status = ShotResultStatus.C_PocketNothing;
				match.SwitchTurn ();
			}
		                
			if (match.TurnResult.State == ShotResultState.Foul) {
				// The streak is cleared before SwitchTurn, so the shooter's streak resets and not
				// the next player's.
				match.Players [match.OnTurn].PocketedBallsInRow = 0;
				match.SwitchTurn ();
			}
		                
			// These checks run after any switch above, and Winner is set only while it is still
			// null.
			if (match.TurnResult.State == ShotResultState.Won && match.Winner == null)
				match.Winner = match.Players [match.OnTurn];
			else if (match.TurnResult.State == ShotResultState.Lost && match.Winner == null) {
				match.Players [match.OnTurn].PocketedBallsInRow = 0;
				match.Winner = match.Players [match.OnWait];
			}
		                
			return match.TurnResult;
		}
		            
		#region Top Son Durum Mesajlari
		//  Topu cepe indirip sonuc mesajini veriyoruz. 
		//*************************************************************************************
		//********** BLOCK: Coloured Balls Richochet
		// ColoredBall (S/P) Black / Cue*/
		public ShotResultStatus Phase0_OpenTable (Match match, EventData ballRecord)
		{
			// The cue ball returns before Sunk8Ball is called, so it is neither counted nor added
			// to TurnPocketedBalls.
			if (ballRecord.EventType == ShotEventType.BallPocketed) {	//top cebe girer
				Ball ball = match.Balls [ballRecord.BallId];

				if (ball.Type == BallTypes.Cue) //topum cebe girdi
					return ShotResultStatus.F_PocketCueBall;
					            
				match.Sunk8Ball (ball, ballRecord.PairId);
					            
					            
				if (ball.Type == BallTypes.Black) //fouls
					return ShotResultStatus.F_PocketBlackBall;
					            
				// Sunk8Ball has just raised BallSunkCount, so 1 means this is the shot's first
				// ball down, and that ball alone decides the groups. For example, sinking a stripe
				// and then a solid in one shot leaves the shooter on stripes. This assignment
				// happens even after an earlier foul in the shot.
				if (match.BallSunkCount == 1) //Sadece 1 vurda cebe giren topun tipini strip solid olarak bulur
				{
					if (ball.Type == BallTypes.Solid) {
						match.Players [match.OnTurn].BallType = BallTypes.Solid;
						match.Players [match.OnWait].BallType = BallTypes.Stripe;
						} else {
						match.Players [match.OnTurn].BallType = BallTypes.Stripe;
						match.Players [match.OnWait].BallType = BallTypes.Solid;
						}
						
					match.Players [match.OnTurn].BallSunkCount = 1;
				}
				
				// After a foul or a loss, a pocket keeps the existing status by falling through to
				// the return below.
				if (match.TurnResult.State != ShotResultState.Foul && match.TurnResult.State != ShotResultState.Lost)
					return ShotResultStatus.C_PocketBall;
			}
		                
			if (ballRecord.EventType == ShotEventType.BallCollision) {
				Ball cueball, object_ball;
		                
				// Whichever id belongs to the cue becomes cueball; if neither does, PairId is
				// taken as the cue side. BallCollisionCount counts every ball contact, so the
				// check below holds only for the shot's first contact.
				if (match.Balls [ballRecord.BallId].Type == BallTypes.Cue) {
					cueball = match.Balls [ballRecord.BallId];
						object_ball = match.Balls [ballRecord.PairId];
				} else {
					cueball = match.Balls [ballRecord.PairId];
						object_ball = match.Balls [ballRecord.BallId];
				}

				match.BallCollision (cueball.ID, object_ball.ID);

				if (match.BallCollisionCount == 1 && object_ball.Type == BallTypes.Black)
					return ShotResultStatus.F_HitBlackBall; //black ball
			}
			                    
			if (ballRecord.EventType == ShotEventType.CushionCollision && match.TurnResult.State != ShotResultState.Foul) {
				Ball cushionBall = match.Balls [ballRecord.BallId];
				
				// Object-ball cushion hits feed the phase-0 cushion check in Evaluate.
				if (cushionBall.Type != BallTypes.Cue)
					match.CushionCollision ();
				else
					match.CueCushionCollision ();
			}
		                
			return match.TurnResult.Status;
		}
		    
		//*************************************************************************************
		//********** BLOCK: Poleice And Stripes / Blacks
		public ShotResultStatus Phase1_ObjectBall (Match match, EventData ballRecord)
		{
			if (ballRecord.EventType == ShotEventType.BallPocketed) //eventcodenin 0 olmasi ball pocket edilmesi
			{
				Ball ball = match.Balls [ballRecord.BallId]; //pocket edilem ball
			    // Any ball other than the cue or the black gives C_PocketBall here, even the
			    // opponent's. Sunk8Ball does not credit it, and ShotEnd then decides from the
			    // credited count.
			    if (ball.Type == BallTypes.Cue)
		       		return ShotResultStatus.F_PocketCueBall;
		
		        match.Sunk8Ball (ball, ballRecord.PairId);
					
				if (ball.Type == BallTypes.Black)
		            return ShotResultStatus.F_PocketBlackBall;
		
		        if (match.TurnResult.State != ShotResultState.Foul && match.TurnResult.State != ShotResultState.Lost)
		            return ShotResultStatus.C_PocketBall;
			}

		    if (ballRecord.EventType == ShotEventType.BallCollision)
			{
		        Ball cueball, object_ball;
		
		        if (match.Balls[ballRecord.BallId].Type == BallTypes.Cue)
				{
		            cueball = match.Balls[ballRecord.BallId];
		            object_ball = match.Balls[ballRecord.PairId];
		        }
		        else
				{
		            cueball = match.Balls[ballRecord.PairId];
					object_ball = match.Balls[ballRecord.BallId];
				}

		        match.BallCollision (cueball.ID, object_ball.ID);
		
		        // On the first contact, hitting the black or any ball outside the shooter's group
		        // is a foul.
		        if (match.BallCollisionCount == 1)
				{
		            if (object_ball.Type == BallTypes.Black)
		                return ShotResultStatus.F_HitBlackBall;
					
		            if (object_ball.Type != match.Players[match.OnTurn].BallType)
		                return ShotResultStatus.F_HitOppBall;
		        }
			}

		    if (ballRecord.EventType == ShotEventType.CushionCollision && match.TurnResult.State != ShotResultState.Foul)
			{
		        Ball cushionBall = match.Balls[ballRecord.BallId];
				
		        // Only cue cushion hits are counted in this phase.
		        if (cushionBall.Type == BallTypes.Cue)
		            match.CueCushionCollision();
			}
		    
			return match.TurnResult.Status;
		}

		    
		public ShotResultStatus Phase2_BlackBall (Match match, EventData ballRecord)
		{
			if (ballRecord.EventType == ShotEventType.BallPocketed)	//eventcodenin 0 olmasi ball pocket edilmesi
			{
				Ball ball = match.Balls[ballRecord.BallId];	//pocket edilem ball
				// Once the shot is Won, a cue ball that drops falls through to the check below and
				// turns the win into a loss.
				if (ball.Type == BallTypes.Cue  && match.TurnResult.State != ShotResultState.Won)
		            return ShotResultStatus.F_PocketCueBall;
		
		        match.Sunk8Ball(ball, ballRecord.PairId); //toplarin pocket edilmesi
		
		        if (ball.Type == BallTypes.Black)
				{
		            // The black loses if the shot has already fouled or reached
		            // CorrectTerminateTurn; otherwise it wins.
		            if (match.TurnResult.State == ShotResultState.CorrectTerminateTurn ||
		                match.TurnResult.State == ShotResultState.Foul)
		            	return ShotResultStatus.F_PocketBlackBallWithHitAnotherBall;	//loose
					else
		            	return ShotResultStatus.C_PocketBlackBall;	//won
				}
					
		        if (match.TurnResult.State == ShotResultState.Won)
		            return ShotResultStatus.F_PocketBlackBallWithPocketAnotherBall;	//loose
		
		        // Before the black goes down, any other pocketed ball is a foul, unless the shot
		        // has already fouled and keeps that status.
		        if (match.TurnResult.State != ShotResultState.Foul)
		            return ShotResultStatus.F_PocketOppBall;	
			}
			
			if (ballRecord.EventType == ShotEventType.BallCollision)
			{
		        Ball cueball, object_ball;
				
				if (match.Balls[ballRecord.BallId].Type == BallTypes.Cue)
				{
		            cueball = match.Balls[ballRecord.BallId];
		            object_ball = match.Balls[ballRecord.PairId];
		        }
				else
				{
		            cueball = match.Balls[ballRecord.PairId];
		            object_ball = match.Balls[ballRecord.BallId];
		        }

		        match.BallCollision (cueball.ID, object_ball.ID);
		
		        // The first contact must be the black.
		        if (match.BallCollisionCount == 1 && object_ball.Type != BallTypes.Black)
		            return ShotResultStatus.F_HitOppBall;
			}

		    if (ballRecord.EventType == ShotEventType.CushionCollision && match.TurnResult.State != ShotResultState.Foul)
			{
		        Ball cushionBall = match.Balls[ballRecord.BallId];
				
		        if (cushionBall.Type == BallTypes.Cue)
		            match.CueCushionCollision();
			}
		    
			return match.TurnResult.Status;
		}

		#endregion
	}
}
