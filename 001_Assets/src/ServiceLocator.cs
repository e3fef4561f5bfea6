/// <summary>
/// Exposes the PlatformService as a public field that any code can assign.
/// </summary>
public class ServiceLocator
{
    public PlatformService Platform;
}
