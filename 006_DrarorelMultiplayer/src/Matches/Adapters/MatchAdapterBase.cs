/*
 * Declares one abstract handler for each match message, from start and handshake through aiming,
 * ball moves, shots and results to give-up and match end. Each handler takes a timestamp and that
 * message's payload. Subclasses set role to say which side they process.
 */
using System;
using Drarorel.Multiplayer.Rooms.Messages;

namespace Drarorel.Multiplayer.Matches.Adapters
{
	public abstract class MatchAdapterBase
	{
		/// <summary>
		/// Subclasses assign this; ServerMatchAdapter sets it to Server in its constructor.
		/// </summary>
		protected MatchProcessingRole role;
		public MatchProcessingRole Role { get { return this.role; } }
		
		public abstract void HandleMatchStart(DateTime timestamp, Match match);
		
		public abstract void HandleMatchStartConfirm(DateTime timestamp, object arg);
		public abstract void HandleHandshakeDone(DateTime timestamp, HandshakeDoneData handshakeDone);
		public abstract void HandleTurnStart(DateTime timestamp, ShotData match);
		
		public abstract void HandleSelectPocket(DateTime timestamp, SelectPocketData selectPocket);
		public abstract void HandleAim(DateTime timestamp, AimData aim);
		public abstract void HandleReturnBall(DateTime timestamp, ReturnBallData returnBall);
		public abstract void HandleMoveBall(DateTime timestamp, BallMoveData ballMove);
		
		public abstract void HandleShotStart(DateTime timestamp, ShotStartData shotStart);
		public abstract void HandleShot(DateTime timestamp, ShotData shot);
		
		public abstract void HandleShotResult(DateTime timestamp, ShotResultData shotResult);
		
		public abstract void HandleGiveUp(DateTime timestamp, object arg);
		
		public abstract void HandleMatchEnd(DateTime timestamp, MatchEnd match);
	}
}
