/*
 * Implements IGambleService by handing each call's remote name (prefixed "Gamble."), the caller's
 * completion handler and its arguments, packed in an object array in parameter order, to the
 * inherited ServiceBase.Invoke, and returning whatever Invoke returns. The class declares no
 * fields of its own.
 */
using System;






using Drarorel.Multiplayer.Gambling;

using Drarorel.Runtime.Services;



namespace Drarorel.Multiplayer.Client

{
	public class GambleService : Drarorel.Runtime.Services.ServiceBase, Drarorel.Multiplayer.Gambling.IGambleService

	{

		public GambleService()

		{

		}



		public WheelOfFortune GetWheelOfFortune(System.Int16 gameStageID, System.Int16 starCount, CompletionHandler<WheelOfFortune> completionHandler = null) 

		{

			// The array follows parameter order: stage ID first, then star count.
			return base.Invoke<WheelOfFortune>("Gamble.GetWheelOfFortune", completionHandler, new object[] { gameStageID, starCount });

		}



		public Money ClaimReward(CompletionHandler<Money> completionHandler = null) 

		{

			// The empty array means the remote call gets no arguments.
			return base.Invoke<Money>("Gamble.ClaimReward", completionHandler, new object[0]);

		}



		public FreeCoinsClaimResult CollectFreeCoin(System.String positionName, CompletionHandler<FreeCoinsClaimResult> completionHandler = null) 

		{

			return base.Invoke<FreeCoinsClaimResult>("Gamble.CollectFreeCoin", completionHandler, new object[] { positionName });

		}



		/// <summary>
		/// Unlike the overload above, this one sends "Gamble.CollectFreeCoins" with no arguments,
		/// and its handler has no default, so callers must pass it explicitly.
		/// </summary>
		public FreeCoinsState CollectFreeCoin(CompletionHandler<FreeCoinsState> completionHandler) 

		{

			return base.Invoke<FreeCoinsState>("Gamble.CollectFreeCoins", completionHandler, new object[0]);

		}



		public Drarorel.Collections.CustomTable PlayMinigame(System.Int16 minigameID, CompletionHandler<Drarorel.Collections.CustomTable> completionHandler = null) 

		{

			return base.Invoke<Drarorel.Collections.CustomTable>("Gamble.PlayMinigame", completionHandler, new object[] { minigameID });

		}



		public NullObject RequestFreeCoinsUpdate(CompletionHandler<NullObject> completionHandler = null) 

		{

			return base.Invoke<NullObject>("Gamble.RequestFreeCoinsUpdate", completionHandler, new object[0]);

		}



		public NullObject RequestDailyChallengeUpdate(CompletionHandler<NullObject> completionHandler = null) 

		{

			return base.Invoke<NullObject>("Gamble.RequestDailyChallengeUpdate", completionHandler, new object[0]);

		}

	}

}
