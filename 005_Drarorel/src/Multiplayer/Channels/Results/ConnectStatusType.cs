using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Channels.Results
{
    /// <summary>
    /// Connect status.
    /// </summary>
    public enum ConnectStatusType : byte
    {
        /// <summary>
        /// Empty result status.
        /// </summary>
        None = 0,

        /// <summary>
        /// Error status. Please use Drarorel.Runtime.Errors to verify the error type.
        /// </summary>
        Error = 1,

        /// <summary>
        /// User banned.
        /// </summary>
        Banned = 2,

        /// <summary>
        /// Force update require.
        /// </summary>
        ForceUpdateRequire = 3,

        /// <summary>
        /// Server by default not allowed multi login.
        /// </summary>
        SessionAlreadyLive = 4,

        /// <summary>
        /// Network identifier must be assigned for actually action.
        /// </summary>
        NetworkIdentifier = 10,

        /// <summary>
        /// Network get user info error status.
        /// </summary>
        NetworkError = 11,

        /// <summary>
        /// Account NID requried.
        /// </summary>
        AccountSettingsNidMustBeNull = 12,

        /// <summary>
        /// Account Nid is null.
        /// </summary>
        AccountForceLinkInvalidSettingsNid = 13,

        /// <summary>
        /// Account already linked and nid is different.
        /// <para>You can make force link or contact with administrator.</para>
        /// </summary>
        AccountAlreadyLinked = 20,

        /// <summary>
        /// Account is not linked.
        /// </summary>
        AccountDontLinked = 21,

        /// <summary>
        /// Require force network account link.
        /// </summary>
        RequireForceNetworkAccountLink = 22,

        /// <summary>
        /// Account not found.
        /// </summary>
        AccountNotFound = 23,

        // The names the connect error handlers use for the statuses above.
        Connected = None,
        GeneralError = Error,
        Ban = Banned,
        UpdateRequired = ForceUpdateRequire,
        SessionNotPossible = SessionAlreadyLive,
        NetIdentifier = NetworkIdentifier,
        PairingNotSupported = NetworkIdentifier,
        NetworkNotConnected = NetworkError,
        AccountForceLink = RequireForceNetworkAccountLink
    }
}
