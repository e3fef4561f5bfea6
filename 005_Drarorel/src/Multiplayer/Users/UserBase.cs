/*
 * Holds the core user record (id, network identity, personal and display fields, device, domain,
 * language, geo location and online state) and implements IUser. Copy, Sync and Merge copy field
 * sets from another user, and User adds its own fields to each of them. SetState updates the state
 * in place and reports whether anything changed, while GetTrace and FillTrace build the same short
 * list of trace values. Serialize and Deserialize use fixed keys, some of which differ from the
 * field names.
 */
using System;
using Drarorel.Collections;
using Drarorel.Multiplayer.Locations;
using Drarorel.Principal;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Users {
	[Serializable]
	public class UserBase : Serializable, IUser {

		#region members

		protected long userID;
		protected NetworkType network;
		protected string networkID;
		protected string nick;
		protected string name;
        protected string surname;
        protected GenderType gender;

		[Description("User birthdate. Format 'YYYYMMDD'. Default value a null.")]
		protected string birthdate;

		protected string avatar;
		protected string device;
		protected string domain;
		protected string language;
		protected GeoLocation location;

		protected UserState state;

		/// <summary>
		/// Excluded from runtime serialization by the attribute and not written by Serialize
		/// either, so it never travels with the user.
		/// </summary>
		[NonSerialized]
		protected object container;

		#endregion

		#region ctor

		/// <summary>
		/// Every constructor except the copy one creates a fresh UserState, so StateStatus starts
		/// from that state rather than Unknown.
		/// </summary>
		public UserBase() {
			state = new UserState();
		}

        public UserBase(long userID) {
            state = new UserState();
            this.userID = userID;
        }

		protected UserBase(long userID, NetworkType network, string networkID, string nick) {
			state = new UserState();
			this.userID = userID;
			this.network = network;
			this.networkID = networkID;
			this.nick = nick;
		}

		/// <summary>
		/// Takes all fields, including the state object itself, from user through Copy; user must
		/// not be null.
		/// </summary>
		public UserBase(UserBase user) {
			Copy(user);
		}

		#endregion

		#region properties

		public long UserID {
			get { return userID; }
            set { userID = value; }
		}

		public NetworkType Network {
			get { return network; }
            set { network = value; }
        }
		public string NetworkID {
			get { return networkID; }
            set { networkID = value; }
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
        public GenderType Gender {
			get { return gender; }
            set { gender = value; }
		}
		public string Birthdate {
			get { return birthdate; }
            set { birthdate = value; }
		}
		public string Avatar {
			get { return avatar; }
            set { avatar = value; }
		}
		public string Device {
			get { return device; }
            set { device = value; }
        }
		public string Domain {
			get { return domain; }
            set { domain = value; }
        }
		public string Language {
			get { return language; }
            set { language = value; }
        }
		public GeoLocation Location {
			get { return location; }
            set { location = value; }
		}

		public UserState State {
			get { return state; }
			set { state = value; }
		}

		/// <summary>
		/// Falls back to UserStatus.Unknown only when state has been set to null.
		/// </summary>
		public UserStatus StateStatus {
			get { return state != null ? state.Status : UserStatus.Unknown; }
		}

		public string StateEmoticon {
			get { return state != null ? state.Emotion : null; }
		}

		/// <summary>
		/// Guest status comes from the network type alone.
		/// </summary>
		public bool IsGuest {
			get { return network == NetworkType.Guest; }
		}

		/// <summary>
		/// Returns "UNK" when no geo location is set; User.HomeLocationAlpha3 falls back to this
		/// value.
		/// </summary>
		public string GeoLocationAlpha3 {
			get { return (location == null ? "UNK" : location.Country); }
		}

		/// <summary>
		/// Neither accessor is supported here; calling either throws unless a derived class
		/// overrides it.
		/// </summary>
		public virtual int Version {
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Copies every field and shares the state and location objects with u instead of cloning
		/// them; unlike Merge it does not check for null.
		/// </summary>
		public void Copy(UserBase u) {
			userID = u.userID;
			network = u.network;
			networkID = u.networkID;
			nick = u.nick;
			name = u.name;
            surname = u.surname;
			gender = u.gender;
			birthdate = u.birthdate;
			avatar = u.avatar;
            device = u.device;
            domain = u.domain;
            language = u.language;
			location = u.location;
			state = u.state;
		}

        /// <summary>
        /// Refreshes only the personal and display fields; id, network, network id, location and
        /// state are kept.
        /// </summary>
        protected void Sync(UserBase u) {
			nick = u.nick;
            name = u.name;
            surname = u.surname;
            gender = u.gender;
            birthdate = u.birthdate;
			avatar = u.avatar;
			device = u.device;
			domain = u.domain;
			language = u.language;
        }

		/// <summary>
		/// A null state is replaced by a new one and counts as a change. Otherwise Status and
		/// Emotion are compared separately, with section stored as the Emotion, and true is
		/// returned if either differed; e.g. the same status with a new section returns true.
		/// </summary>
		public virtual bool SetState(UserStatus status, string section, CustomTable custom) {
			if (state == null) {
				state = new UserState(status, section);
				return true;
			}

			bool changed = false;
			if (state.Status != status) {
				state.Status = status;
				changed = true;
			}
			if (state.Emotion != section) {
				state.Emotion = section;
				changed = true;
			}
			return changed;
		}

        /// <summary>
        /// Same field set as Copy, but a null source is ignored.
        /// </summary>
        protected void Merge(UserBase from) {
            if (from == null) {
                return;
            }
            userID = from.userID;
            network = from.network;
            networkID = from.networkID;
            nick = from.nick;
            name = from.name;
            surname = from.surname;
            gender = from.gender;
            birthdate = from.birthdate;
            avatar = from.avatar;
            device = from.device;
            domain = from.domain;
            language = from.language;
            location = from.location;
            state = from.state;
        }

        #endregion

        #region trace methods

		/// <summary>
		/// Returns four entries in the order userID, network name, domain and geo country code.
		/// </summary>
		public virtual CustomList GetTrace(int version) {
            CustomList list = new CustomList(4);
			list.Add(UserID);
			list.Add(Network.ToString());
			list.Add(Domain);
			list.Add(GeoLocationAlpha3);
			return list;
		}

        /// <summary>
        /// Expects exactly one entry already in the list and appends the other three in GetTrace's
        /// order; any other count throws ArgumentException.
        /// </summary>
        public virtual void FillTrace(CustomList list) {
			if (list.Count != 1) {
				throw new ArgumentException("list");
			}
            list.Add(Network.ToString());
            list.Add(Domain);
            list.Add(GeoLocationAlpha3);
        }

        #endregion

        #region serialization

        public override void Serialize(Builder builder) {
            builder.Write("userID", userID);
            // The network id goes under "identity" and the network under "type"; Deserialize uses
            // the same keys, so they must change together.
            builder.Write("identity", networkID);
            builder.Write("type", network);
            builder.Write("nick", nick);
            builder.Write("name", name);
            builder.Write("surname", surname);
            builder.Write("gender", gender);
            builder.Write("birthdate", birthdate);            
            builder.Write("avatar", avatar);
            builder.Write("device", device);
            builder.Write("domain", domain);
            builder.Write("language", language);
            builder.Write("location", location);
            builder.Write("state", state);
        }

        public override void Deserialize(Parser parser) {
            userID = parser.ReadInt64("userID");
            networkID = parser.ReadString("identity", false);
            network = (NetworkType)parser.ReadEnum(typeof(NetworkType), "type");
            nick = parser.ReadString("nick", false);
            name = parser.ReadString("name",false);
            surname = parser.ReadString("surname", false);
            gender = (GenderType)parser.ReadEnum(typeof(GenderType), "gender");
			birthdate = parser.ReadString("birthdate", false);
            avatar = parser.ReadString("avatar", false);
            device = parser.ReadString("device", true);
            domain = parser.ReadString("domain", true);
            language = parser.ReadString("language", true);
            location = parser.Read<GeoLocation>("location");
            state = parser.Read<UserState>("state");
        }

        #endregion

	}
}
