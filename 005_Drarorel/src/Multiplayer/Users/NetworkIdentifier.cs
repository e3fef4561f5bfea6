/*
 * Holds a network login: which network, an optional user id on that network, and a token or
 * password, serialized under the keys "network", "networkID" and "token".
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users {

	public class NetworkIdentifier : Serializable {

        #region members

        [Description("Type of network.")]
        private NetworkType network;

        [Description("Network userID. Optional parameter.")]
        private string networkID;

        [Description("Access token or password.")]
        private string token;

        #endregion

        #region ctor

        public NetworkIdentifier() {

        }

        /// <summary>
        /// All three values are stored as given, with no check for null or empty strings.
        /// </summary>
        public NetworkIdentifier(NetworkType network, string networkID, string token) {
            this.network = network;
            this.networkID = networkID;
            this.token = token;
        }

        #endregion

        #region properties

        public NetworkType Network {
            get { return network; }
            set { network = value; }
        }

        public string NetworkID {
            get { return networkID; }
            set { networkID = value; }
        }

        public string Token {
            get { return token; }
            set { token = value; }
        }

        #endregion

        #region interface

        public override void Serialize(Builder builder) {
            builder.Write("network", network);
            builder.Write("networkID", networkID);
            builder.Write("token", token);            
        }

        /// <summary>
        /// Reads the same three keys Serialize writes; network comes back through ReadEnum and a
        /// cast to NetworkType, so the enum values must match on both sides.
        /// </summary>
        public override void Deserialize(Parser parser) {
            network = (NetworkType)parser.ReadEnum(typeof(NetworkType), "network");
            networkID = parser.ReadString("networkID", false);
            token = parser.ReadString("token", false);            
        }

        #endregion

    }
}
