/// <summary>
/// Status of an offer-wall event. The values are the native side's int codes, cast as they come;
/// none is named in managed code.
/// </summary>
public enum TPEventStatus
{
}
