/*
 * Collects what is needed to open a connection: a network identifier, connect flags, a save switch
 * and a key/value table of extra properties. The constructor is private, so instances come only
 * from the two static Create methods, and both start with an empty property table and save set to
 * true. The Facebook and Google app IDs have no fields of their own: they are written through Add
 * into that same table and read back from it. NidPowerguest hands out the stored guest identifier
 * from PreferencesBase only when the table's "pairing" value reads as true, and null otherwise.
 */
using Drarorel.Collections;
using Drarorel.Data.Persisted;
using Drarorel.Multiplayer.Channels;
using Drarorel.Multiplayer.Users;
using Drarorel.Net;
using Drarorel.Utilities;

namespace Drarorel.Data
{
    public class ConnectionSetup : IConnectionSetup
    {
        internal NetworkIdentifier networkIdentifier;
        ConnectSettingsFlags flags;
        CustomTable props;
        bool save;
        /// <summary>
        /// Exposed read-only through SessionID; no member of this class assigns it.
        /// </summary>
        internal string sessionID;
        
        
        ConnectionSetup(NetworkIdentifier networkIdentifier, ConnectSettingsFlags flags) {
            this.props = new CustomTable();
            this.networkIdentifier = networkIdentifier;
            this.flags = flags;
            this.save = true;
        }


        public static ConnectionSetup Create(NetworkIdentifier nid) {
            return new ConnectionSetup(nid, ConnectSettingsFlags.None);
        }


        public static ConnectionSetup Create(NetworkType networkType, string networkID, string token, ConnectSettingsFlags flags = ConnectSettingsFlags.None) {
            return new ConnectionSetup(new NetworkIdentifier(networkType, networkID, token), flags);
        }


        public NetworkIdentifier NetworkIdentifier {
            get => networkIdentifier;
            set => networkIdentifier = value;
        }


        public ConnectSettingsFlags Flags {
            get => flags;
            set => flags = value;
        }


        public string FacebookAppID {
            get => this.props.GetString("facebookAppID");
            set => this.Add("facebookAppID", value);
        }


        public string GoogleAppID {
            get => this.props.GetString("googleAppID");
            set => this.Add("googleAppID", value);
        }


        public CustomTable Props => this.props;


        /// <summary>
        /// Depends on the "pairing" entry, so a setup built without Add("pairing", true) always
        /// yields null here.
        /// </summary>
        public NetworkIdentifier NidPowerguest {
            get {
                if (this.props.GetBoolean("pairing"))
                    return PreferencesBase.NidPowerguest;
                return null;
            }
        }


        public string SessionID => this.sessionID;


        public bool Save {
            get => this.save;
            set => this.save = value;
        }


        /// <summary>
        /// A null or empty key is ignored and the same instance is returned. The table is rebuilt
        /// if it is null. Returning this lets calls chain, as in Create(nid).Add("a", 1).Add("b",
        /// 2), which leaves two entries in Props.
        /// </summary>
        public ConnectionSetup Add(string key, object value) {
            if (StringUtil.IsNullOrEmpty(key))
                return this;
            if (this.props == null)
                this.props = new CustomTable();
            this.props.Add(key, value);
            return this;
        }
    }
}
