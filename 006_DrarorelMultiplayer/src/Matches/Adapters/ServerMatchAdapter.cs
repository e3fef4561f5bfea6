/*
 * Provides the server-role match adapter. Every handler inherited from MatchAdapterBase throws
 * NotSupportedException and changes no state. The region label groups these handlers as messages
 * going to the client. Code that dispatches match messages through this adapter must therefore not
 * call any handler, or it must catch the exception.
 */
using System;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Matches;
using Drarorel.Collections;
using Drarorel.Multiplayer;
using Drarorel.Physics;

namespace Drarorel.Multiplayer.Matches.Adapters
{
	public class ServerMatchAdapter : MatchAdapterBase
	{
		/// <summary>
		/// The constructor is the only place that sets role, so Role reports Server from
		/// construction on.
		/// </summary>
		public ServerMatchAdapter() {
			this.role = MatchProcessingRole.Server;
		}
		
		#region to client
		/// <summary>
		/// Throws like every other handler here; no match state is read or changed.
		/// </summary>
		public override void HandleMatchStart(DateTime timestamp, Match match)
		{
			throw new NotSupportedException();
		}
		
		public override void HandleMatchStartConfirm(DateTime timestamp, object arg)
		{
			throw new NotSupportedException();
		}

		public override void HandleHandshakeDone(DateTime timestamp, HandshakeDoneData handshakeDone)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The ShotData parameter keeps the name match, as in the base declaration.
		/// </summary>
		public override void HandleTurnStart(DateTime timestamp, ShotData match)
		{
			throw new NotSupportedException();
		}
		
		public override void HandleSelectPocket(DateTime timestamp, SelectPocketData selectPocket)
		{
			throw new NotSupportedException();
		}
		
		public override void HandleAim(DateTime timestamp, AimData aim)
		{
			throw new NotSupportedException();
		}
		
		public override void HandleReturnBall(DateTime timestamp, ReturnBallData returnBall)
		{
			throw new NotSupportedException();
		}
		
		public override void HandleMoveBall(DateTime timestamp, BallMoveData ballMove)
		{
			throw new NotSupportedException();
		}
		
		public override void HandleShotStart(DateTime timestamp, ShotStartData shotStart)
		{
			throw new NotSupportedException();
		}
		
		public override void HandleShot(DateTime timestamp, ShotData shot)
		{
			throw new NotSupportedException();
		}
		
		public override void HandleShotResult(DateTime timestamp, ShotResultData shotResult)
		{
			throw new NotSupportedException();
		}
		
		public override void HandleGiveUp(DateTime timestamp, object arg)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Match end is also not handled, so this adapter has no path that completes a match.
		/// </summary>
		public override void HandleMatchEnd(DateTime timestamp, MatchEnd match)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
