/*
 * Defines string constants that serve as lookup keys. Each nested class appends its group segment
 * to the shared "SDK/" root, so General.Ok is "SDK/General/OK" and
 * Connection.ConnectionUnavailable is "SDK/Connection/ConnectionUnavailable". They are const, so
 * the concatenation happens at compile time and the values are copied into each assembly that uses
 * them. Changing a value therefore means rebuilding those callers too.
 */
namespace Drarorel.ClientSDK.Core.Internal
{
    internal class SdkTextKeys
    {
        /// <summary>
        /// Every key in every group starts with this prefix, so changing it renames all keys at
        /// once.
        /// </summary>
        public const string RootSDK = "SDK/";

        public class General
        {
            public const string Root = RootSDK + "General/";
            public const string Info = Root + "Info";
            public const string Yes = Root + "Yes";
            public const string No = Root + "No";
            /// <summary>
            /// The key ends in "OK" in upper case, unlike the member name, so the key is
            /// "SDK/General/OK".
            /// </summary>
            public const string Ok = Root + "OK";
            public const string Retry = Root + "Retry";
        }

        public class Application
        {
            public const string Root = RootSDK + "Application/";
            public const string InitFail = Root + "InitFail";
        }

        public class Connection
        {
            public const string Root = RootSDK + "Connection/";
            public const string ConnectionUnavailable = Root + "ConnectionUnavailable";
        }

        public class ResourceSystem
        {
            public const string Root = RootSDK + "ResourceSystem/";
            /// <summary>
            /// This is the key "SDK/ResourceSystem/General", a string, not the General class above.
            /// </summary>
            public const string General = Root + "General";
        }

        public class UserConnectErrorState
        {
            public const string Root = RootSDK + "UserConnectErrorState/";
            public const string GeneralError = Root + "GeneralError";
            /// <summary>
            /// For example, this key is "SDK/UserConnectErrorState/FacebookAccountAlreadyLinked".
            /// </summary>
            public const string FacebookAccountAlreadyLinked = Root + "FacebookAccountAlreadyLinked";
            public const string AccountAlreadyLinked = Root + "AccountAlreadyLinked";
            public const string SessionWaiting = Root + "SessionWaiting";
            public const string SessionAlreadyLive = Root + "SessionAlreadyLive";
            public const string Banned = Root + "Banned";
            public const string NetworkError = Root + "NetworkError";
            public const string SocialNetworkError = Root + "SocialNetworkError";
            public const string NetworkIdentifier = Root + "NetworkIdentifier";
            public const string ForceUpdate = Root + "ForceUpdate";
            public const string FacebookInvalidToken = Root + "FacebookInvalidToken";
            public const string Relogin = Root + "Relogin";
            public const string NewUser = Root + "NewUser";

        }

        public class OnSessionReleased
        {
            public const string Root = RootSDK + "OnSessionReleased/";
            public const string Overridden = Root + "Overridden";
            /// <summary>
            /// Inside this class the simple name System refers to this constant ahead of the
            /// namespace, so code added here must write global::System to reach the namespace.
            /// </summary>
            public const string System = Root + "System";
            
        }

        public class OnNetError
        {
            public const string Root = RootSDK + "OnNetError/";
            public const string SessionExpired = Root + "SessionExpired";
            public const string UnexpectedError = Root + "UnexpectedError";
            public const string Maintenance = Root + "Maintenance";
            public const string Offline = Root + "Offline";
        }
    }
}
