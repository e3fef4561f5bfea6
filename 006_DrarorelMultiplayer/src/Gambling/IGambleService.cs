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

	}

}
