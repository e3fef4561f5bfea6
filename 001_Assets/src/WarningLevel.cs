/// <summary>
/// How serious a game exception is; ExceptionEventBase reports Critical unless told otherwise.
/// </summary>
public enum WarningLevel
{
    Low,
    Critical
}
