namespace Drarorel.SDK.Runtime.StateHandling.ErrorHandling
{
    /// <summary>
    /// Common base of the handlers the SDK hands runtime errors to; the concrete handler
    /// interfaces carry the methods.
    /// </summary>
    public interface IRuntimeErrorHandler
    {
    }

    /// <summary>
    /// The error handler registered for the application's start-up, looked up by this type.
    /// </summary>
    public interface IApplicationStartupErrorHandler : IRuntimeErrorHandler
    {
    }
}
