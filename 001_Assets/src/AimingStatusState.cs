/// <summary>
/// Phase of an aim, sent with AimingStatusEvent: Started when aiming begins, Active while the
/// player aims, Finished when the aim ends (with or without a shot), BounceStarted when the aim
/// line bounces off a ball or cushion.
/// </summary>
public enum AimingStatusState
{
    Started,
    Active,
    Finished,
    BounceStarted
}
