/// <summary>
/// Phase of an aim, sent with AimingStatusEvent: Started when aiming begins, Active while the
/// player aims, Finished when the aim ends (with or without a shot).
/// </summary>
public enum AimingStatusState
{
    Started,
    Active,
    Finished
}
