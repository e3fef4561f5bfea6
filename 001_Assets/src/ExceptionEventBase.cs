/// <summary>
/// Event base for exceptions, with a warning level defaulting to Critical.
/// </summary>
public class ExceptionEventBase : AbstractEvent
{
    public WarningLevel Level = WarningLevel.Critical;
}
