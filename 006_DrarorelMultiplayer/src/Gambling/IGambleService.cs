using System;



using Drarorel.Runtime.Services;



namespace Drarorel.Multiplayer.Gambling

{

	/// <summary>
	/// Service contract the GambleService proxy implements; each method takes an optional
	/// completion handler.
	/// </summary>
	public interface IGambleService : IService

	{

		/// <summary>
		/// Game stage and star count are Int16 values.
		/// </summary>
		WheelOfFortune GetWheelOfFortune(System.Int16 gameStageID, System.Int16 starCount, CompletionHandler<WheelOfFortune> completionHandler = null);

		Money ClaimReward(CompletionHandler<Money> completionHandler = null);

		FreeCoinsClaimResult CollectFreeCoin(System.String positionName, CompletionHandler<FreeCoinsClaimResult> completionHandler = null);

		/// <summary>
		/// Collects every free coin lying in the club; the reply is the new free-coins state.
		/// </summary>
		FreeCoinsState CollectFreeCoin(CompletionHandler<FreeCoinsState> completionHandler);

		/// <summary>
		/// Plays the minigame; the reply table holds its outcome.
		/// </summary>
		Drarorel.Collections.CustomTable PlayMinigame(System.Int16 minigameID, CompletionHandler<Drarorel.Collections.CustomTable> completionHandler = null);

		/// <summary>
		/// Asks the server to push the current free-coins state (free-coins event).
		/// </summary>
		NullObject RequestFreeCoinsUpdate(CompletionHandler<NullObject> completionHandler = null);

		/// <summary>
		/// Asks the server to push the current daily challenge progress (daily challenge event).
		/// </summary>
		NullObject RequestDailyChallengeUpdate(CompletionHandler<NullObject> completionHandler = null);

	}

}
