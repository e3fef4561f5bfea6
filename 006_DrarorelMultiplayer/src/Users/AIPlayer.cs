using System;
using Drarorel.Utilities;
using Drarorel.Diagnostics;

namespace Drarorel.Multiplayer.Users
{
	/// <summary>
	/// Recognises and picks the user ids that stand for AI opponents.
	/// </summary>
	public class AIPlayer
	{
		public AIPlayer()
		{
		}

		/// <summary>
		/// is user id
		/// test if user is ai id
		/// </summary>
		/// <returns><c>true</c>, if we is an AI, <c>false</c> otherwise.</returns>
		/// <param name="userID">User ID.</param>
		public static Boolean IsAI( Int64 userID )
		{
			// Ids 901 to 999 count as AI. Both ends are excluded, so 900 and 1000 are human ids.
			return ( userID > 900 && userID < 1000 );
		}

		public static Int64 GetRndAiOppId()
		{
			// Both bounds lie inside the IsAI range, so the id returned here is recognised as AI.
			return RandomUtil.NextInt32(950,954);
		}
	}
}
