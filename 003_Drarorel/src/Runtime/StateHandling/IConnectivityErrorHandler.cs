using Drarorel.Net;

namespace Drarorel.Runtime.StateHandling
{
    /// <summary>
    ///     Interface used for handling network errors across the game client lifetime.
    /// </summary>
    /// <seealso cref="IStaticViewBackHandler" />
    public interface IConnectivityErrorHandler
    {
        /// <summary>
        /// Called for network errors at any point in the game client's lifetime.
        /// </summary>
        void OnNetError(NetErrorArgs args);
    }
}
