/*
 * Names the states a client application moves through, from Unknown through initializing,
 * connecting, running and pausing to Quitting.
 */
namespace Drarorel
{
    /// <summary>
    /// Client application status.
    /// </summary>
    public enum ApplicationStatus
    {
        Unknown,
        Initializing,
        Initialized,
        UserConnecting,
        Running,
        Pausing,
        Paused,
        Quitting
    }
}
