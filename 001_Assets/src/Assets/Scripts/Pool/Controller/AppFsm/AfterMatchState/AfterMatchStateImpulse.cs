namespace Assets.Scripts.Pool.Controller.AppFsm.AfterMatchState
{
    /// <summary>
    /// Dummy is the only impulse; AfterMatchFsm does not check its transitions.
    /// </summary>
    public enum AfterMatchStateImpulse
    {
        Dummy
    }
}
