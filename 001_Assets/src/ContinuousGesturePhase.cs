/// <summary>
/// Phase of a continuous gesture as its handlers see it (ContinuousGesture.Phase).
/// </summary>
public enum ContinuousGesturePhase
{
    None,
    Started,
    Updated,
    Ended
}
