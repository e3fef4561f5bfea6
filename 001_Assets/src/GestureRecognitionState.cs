/// <summary>
/// Where a gesture stands in its recognition: Possible while waiting to begin, then Started and
/// InProgress, and Failed or Ended once over.
/// </summary>
public enum GestureRecognitionState
{
    Possible,
    Started,
    InProgress,
    Failed,
    Ended
}
