namespace Drarorel.SDK.Runtime.StateHandling
{
    /// <summary>
    /// Common base of the handlers the SDK tells about runtime state changes (connectivity, user,
    /// texts); the concrete handler interfaces carry the methods.
    /// </summary>
    public interface IRuntimeStateHandler
    {
    }
}
