using System;
namespace Drarorel.Multiplayer.Rules
{
    [Serializable]
    public enum ShotResultState : byte
    {
        None = 0,
        Correct = 1,
        CorrectTerminateTurn = 2,
        Foul = 3,
        Won = 4,
        Lost = 5
    }
    [Serializable]
    public enum ShotResultStatus : byte
    {
        None = 0,
        C_PocketBall,
        C_PocketNothing,
        C_PocketBlackBall,
        C_PocketNineBall,
        C_Won = 10,
        S_Win,
        F_TimeOut = 30,
        F_HitNothing,
        F_HitBlackBall,
        F_HitOppBall,
        F_PocketCueBall,
        F_PocketBlackBall,
        F_PocketBlackBallWithHitAnotherBall,
        F_PocketBlackBallWithPocketAnotherBall,
        F_PocketOppBall,
        F_ObjectBallDidntHitCushion,
        F_PocketNineBall,
        F_HitIncorrectBall
    }
}
namespace Drarorel.Multiplayer.Matches
{
    public enum MatchState
    {
        WaitingForPlayers = 0,
        /// <summary>
        /// Each state is the previous one plus one, so the values run 0 to 3 and the order must be
        /// kept.
        /// </summary>
        Playing = ((byte)MatchState.WaitingForPlayers) + 1,
        Finished = ((byte)MatchState.Playing) + 1,
        Cancelled = ((byte)MatchState.Finished) + 1
    }

}
namespace Drarorel.Multiplayer.OfferScreens
{
    public enum OfferScreenButtonActionTypes
    {
        None = 0,
        GoTo = 1,
        GoToAndFind,
        Buy,
        BuyPayable,
        BuyProduct = Buy,
        BuyCurrencyPackage = BuyPayable
    }
}
namespace Drarorel.Multiplayer.Matches.Adapters
{
    [Serializable] public enum MatchProcessingRole : byte
    {
        Server = 0,
        /// <summary>
        /// Client is 1 and ClientServer follows as 2; the byte base keeps the values within one
        /// byte.
        /// </summary>
        Client = (byte)MatchProcessingRole.Server + 1,
        ClientServer
    }
}
