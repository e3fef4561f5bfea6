namespace Assets.Scripts.Pool.Controller.AppFsm
{
    /// <summary>
    /// The transition a state or screen is in; None while no state is entering or leaving.
    /// </summary>
    public enum TransitionType
    {
        None,
        TransitionIn,
        TransitionOut
    }
}
