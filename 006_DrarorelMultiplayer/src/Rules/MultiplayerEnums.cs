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
        Lost = 5,

        // Other names the game uses for these states.
        /// <summary>
        /// A foul: the next player gets the cue ball in hand.
        /// </summary>
        BallInHand = Foul,
        Scratch = Foul,
        NotEmptyIll = Foul,
        Down = Correct,
        EmptyIll = CorrectTerminateTurn,
        /// <summary>
        /// The shooter won or lost the match.
        /// </summary>
        RuleWin = Won,
        OWNER_WIN = Won,
        HitIll = Lost,
        OPPONENT_WIN = Lost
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
        S_Win = C_Won,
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
        F_HitIncorrectBall,

        // Other names the game uses for these statuses.
        FoulOutOfTime = F_TimeOut,
        OutOfTime = F_TimeOut,
        TurnTimeout = F_TimeOut,
        /// <summary>
        /// No shot was played (the turn timed out), so there is nothing to play back.
        /// </summary>
        OK = F_TimeOut,
        FoulHitNothing = F_HitNothing,
        NoBallTouches = F_HitNothing,
        FoulHitBlack = F_HitBlackBall,
        BlackFirstTouch = F_HitBlackBall,
        FoulHitOpponent = F_HitOppBall,
        WrongBallFirstTouch = F_HitOppBall,
        FoulPocketedCue = F_PocketCueBall,
        CueBallPocketed = F_PocketCueBall,
        /// <summary>
        /// The black went down before the player was on it.
        /// </summary>
        FoulPocketedBlackEarly = F_PocketBlackBall,
        BlackIsPocketedOutOfScoreRound = F_PocketBlackBall,
        /// <summary>
        /// The black went down after the shot had already ended or fouled.
        /// </summary>
        FoulPocketedBlackLate = F_PocketBlackBallWithHitAnotherBall,
        BlackIsPocketedInScoreRound = F_PocketBlackBallWithHitAnotherBall,
        /// <summary>
        /// The black went down together with another ball.
        /// </summary>
        FoulPocketedBlackB = F_PocketBlackBallWithPocketAnotherBall,
        BlackIsFalledOut = F_PocketBlackBallWithPocketAnotherBall,
        FoulPocketedBoth = F_PocketOppBall,
        OpponentPocketed = F_PocketOppBall,
        FoulNoCushionTouched = F_ObjectBallDidntHitCushion,
        NoCushionTouches = F_ObjectBallDidntHitCushion,
        FoulPocketedNineBall = F_PocketNineBall,
        FoulHitIncorrect = F_HitIncorrectBall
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
        BuyCurrencyPackage = BuyPayable,
        BuyAction = Buy,
        BuyPackageAction = BuyPayable,
        /// <summary>
        /// A purchase of the payable product named in the button data.
        /// </summary>
        Purchase = BuyPayable,
        GotoClub = GoTo,
        GotoShop = GoToAndFind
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
