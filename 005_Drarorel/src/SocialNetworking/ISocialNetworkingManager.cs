using Drarorel.Data;

namespace Drarorel.SocialNetworking
{
    /// <summary>
    /// Updating returns the setup to use afterwards, so callers should keep the returned object
    /// rather than the one passed in.
    /// </summary>
    public interface ISocialNetworkingManager
    {
        /// <summary>
        /// Updates cached connection settings.
        /// </summary>
        /// <param name="connectionSetup">The connection setup to use.</param>
        /// <returns>The updated connection setup.</returns>
        ConnectionSetup UpdateConnectionSetup(ConnectionSetup connectionSetup);
    }
}
