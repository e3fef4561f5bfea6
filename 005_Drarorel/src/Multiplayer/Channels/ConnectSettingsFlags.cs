using System;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Channels;

namespace Drarorel.Multiplayer.Channels
{
    /// <summary>
    /// Connect settings flags.
    /// </summary>
    [Flags]
    public enum ConnectSettingsFlags : byte
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,

        /// <summary>
        /// Force connect network user account with principal user.
        /// </summary>
        AccountForceLink = 1,

        /// <summary>
        /// Force session update.
        /// </summary>
        SessionForceUpdate = 2,

        /// <summary>
        /// Force account link on NetworkIdentifier.
        /// <para>
        /// It is require AccountForceLink flag.</para>
        /// </summary>
        AccountNetworkForceLink = 4,

        /// <summary>
        /// Forget the stored guest (PowerGuest) identifier once a network account has connected.
        /// </summary>
        ClearNidPowerguest = 8,

        /// <summary>
        /// The client was disconnected shortly before this connect.
        /// </summary>
        HadRecentlyDisconnected = 16,

        // Other names the callers use for the flags above.
        AccountDelete = AccountForceLink,
        OverrideSession = SessionForceUpdate,
        NetworkAccountForceLink = AccountNetworkForceLink
    }

}
