/*
 * Carries search criteria for users (network, network id, IP address, nick, name, surname and, for
 * newer peers, email) and serializes them in a form that depends on the peer's protocol version.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users {
	public class SearchFilterContext : Serializable {

        #region init

        /// <summary>
        /// Every criterion starts null or at the enum's zero value; none is required.
        /// </summary>
        public SearchFilterContext() {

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
		public string IpAddress {
			get { return ipAddress; }
			set { ipAddress = value; }
		}
		public string Nick {
			get { return nick; }
			set { nick = value; }
		}
		public string Name {
			get { return name; }
			set { name = value; }
		}
		public string Surname {
			get { return surname; }
			set { surname = value; }
		}
        public string Email {
            get { return email; }
            set { email = value; }
        }

        #endregion

		#region interface

		public override void Serialize(Builder builder) {
			// Peers at V040400 or later also get the email key; for an older builder the same six
			// keys are written and email is dropped, so an older peer never sees it.
			if (builder.Version >= VersionInfo.V040400) {
                builder.Write("network", network);
                builder.Write("networkID", networkID);
                builder.Write("ipAddress", ipAddress);
                builder.Write("nick", nick);
                builder.Write("name", name);
                builder.Write("surname", surname);
                builder.Write("email", email);
            }
			else {
				builder.Write("network", network);
				builder.Write("networkID", networkID);
				builder.Write("ipAddress", ipAddress);
				builder.Write("nick", nick);
				builder.Write("name", name);
				builder.Write("surname", surname);
            }
		}

		public override void Deserialize(Parser parser) {
			// Takes the same branch Serialize takes for the same version; on an older stream email
			// is not read and keeps its current value, null for a fresh object.
			if (parser.Version >= VersionInfo.V040400) {
				network = (NetworkType)parser.ReadEnum(typeof(NetworkType), "network");
				networkID = parser.ReadString("networkID", false);
				ipAddress = parser.ReadString("ipAddress", false);
				nick = parser.ReadString("nick", false);
				name = parser.ReadString("name", false);
                surname = parser.ReadString("surname", false);
                email = parser.ReadString("email", false);
            }
			else {
				network = (NetworkType)parser.ReadEnum(typeof(NetworkType), "network");
				networkID = parser.ReadString("networkID", false);
				ipAddress = parser.ReadString("ipAddress", false);
				nick = parser.ReadString("nick", false);
				name = parser.ReadString("name", false);
				surname = parser.ReadString("surname", false);
            }
		}

        #endregion

        #region private

        /// <summary>
        /// Backing fields sit at the end of the class; the setters store any value without
        /// validation.
        /// </summary>
        private NetworkType network;
		private string networkID;
		private string ipAddress;
		private string nick;
		private string name;
        private string surname;
        private string email;

        #endregion

    }
}
