namespace Assets.Scripts.Pool.Controller.AppFsm.AfterMatchState
{
    /// <summary>
    /// States of the after-match screen (AfterMatchFsm); it starts in Result.
    /// </summary>
    public enum AfterMatchState
    {
        Result,
        Waiting,
        WaitingForMatch,
        BuyingInProgress,
        RepairingCue,
        MatchStarted,
        HandshakeDone
    }
}
