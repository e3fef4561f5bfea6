/*
 * Extends the basic user record with a home location, description, current platform, a list of
 * platforms and public and private profile tables. The copy constructor, Sync and Merge move data
 * between two User objects, each also running the matching UserBase step. Serialize writes the
 * base fields first and stops there when the builder's "s_b" parameter is true, which is how
 * UserInfoResult sends trimmed users.
 */
using System;
using Drarorel.Collections;
using Drarorel.Multiplayer.Locations;
using Drarorel.Principal;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Users {
	[Serializable]
	public class User : UserBase {

		#region serialization flags

		/// <summary>
		/// Builder parameter keys; SERIALIZE_BASE is the one checked in Serialize below.
		/// </summary>
		public const string SERIALIZE_BASE = "s_b";
		public const string SERIALIZE_EXCLUDE_PRIVATE = "ex_p";
		public const string SERIALIZE_INCLUDE_INTERNAL = "in_i";
		public const string SERIALIZE_EXCLUDE_FRIENDS = "s_ef";

		#endregion

		#region members
		protected HomeLocation locationHome;
		protected string description;
		protected PlatformType platform;
		protected Collection<UserPlatform> platforms;
		protected UserProfile profile;
		protected UserPrivateProfile profilePrivate;
		#endregion

		#region ctor

		/// <summary>
		/// Only this constructor creates a private profile of its own; the id and UserBase
		/// constructors leave profilePrivate null, so Cash and Coins read -1.
		/// </summary>
		public User() {
			profilePrivate = new UserPrivateProfile();
		}

		public User(long userID, NetworkType network, string networkID, string nick)
			: base() {
			this.userID = userID;
			this.network = network;
			this.networkID = networkID;
			this.nick = nick;
		}

		public User(UserBase u)
			: base(u) {

		}

		/// <summary>
		/// Copies base fields through UserBase(UserBase) and then the extra fields; profile and
		/// profilePrivate are CustomTable objects, so the copy shares them with u.
		/// </summary>
		public User(User u)
			: base(u) {

			locationHome = u.locationHome;
			description = u.description;
			platforms = u.platforms;
			profile = u.profile;
			profilePrivate = u.profilePrivate;
		}

		#endregion

		#region properties

		public HomeLocation LocationHome {
			get { return locationHome; }
			set { locationHome = value; }
		}

		public string Description {
			get { return description; }
			set { description = value; }
		}
		public Collection<UserPlatform> Platforms {
			get { return platforms; }
			set { platforms = value; }
		}

		public UserProfile Profile {
			get { return profile; }
			set { profile = value; }
		}

		public UserPrivateProfile ProfilePrivate {
			get { return profilePrivate; }
			set { profilePrivate = value; }
		}

		/// <summary>
		/// Returns -1 when there is no private profile, which callers can tell apart from a zero
		/// balance.
		/// </summary>
		public long Cash {
			get { return profilePrivate == null ? -1L : profilePrivate.Cash; }
		}

		public long Coins {
			get { return profilePrivate == null ? -1L : profilePrivate.Coins; }
		}

		public string HomeLocationAlpha3 {
			get { return (locationHome == null ? GeoLocationAlpha3 : locationHome.Country); }
		}

		/// <summary>
		/// Picks the platform whose Type matches the platform field, else the first entry: for
		/// platforms [A, B] with platform equal to B's type it returns B, and with no match it
		/// returns A; a null or empty list gives null.
		/// </summary>
		public UserPlatform CurrentPlatform {
			get {

				UserPlatform platformEx;
				if (platforms.IsNullOrEmpty()) {
					platformEx = null;
				}
				else {
					platformEx = platforms.Find(p => p.Type == platform) ?? platforms[0];
				}

				return platformEx;
			}
		}

		/// <summary>
		/// Zero when either the private profile or its friends list is missing.
		/// </summary>
		public int FriendsCount {
			get { return profilePrivate == null || profilePrivate.Friends.IsNullOrEmpty() ? 0 : profilePrivate.Friends.Count; }
		}

		#endregion

		#region private

		/// <summary>
		/// Refreshes this user from another without replacing the platform list: each incoming
		/// platform gives its Profile to the first local entry of the same Type, and incoming types
		/// with no local match are skipped. It ends with UserBase.Sync, which keeps id, network,
		/// location and state.
		/// </summary>
		protected void Sync(User from) {

			locationHome = from.locationHome;
			description = from.description;
			profile = from.profile;
			profilePrivate = from.profilePrivate;

			foreach (UserPlatform fromPlatformEx in from.platforms) {
				foreach (UserPlatform platformEx in platforms) {
					if (fromPlatformEx.Type == platformEx.Type) {
						platformEx.Profile = fromPlatformEx.Profile;
						break;
					}
				}
			}

            base.Sync(from);
        }


        /// <summary>
        /// Unlike Sync, replaces every field including the platform list itself; a null source
        /// changes nothing.
        /// </summary>
        protected void Merge(User from) {
            if (from == null) {
                return;
            }
            base.Merge(from);

            locationHome = from.locationHome;
            description = from.description;
            platform = from.platform;
            platforms = from.platforms;
            profile = from.profile;
            profilePrivate = from.profilePrivate;
        }

        #endregion

		#region serialization

		public override void Serialize(Builder builder) {
			base.Serialize(builder);

			// With the "s_b" parameter set, only the UserBase keys are emitted.
			if (builder.Param_GetValue<bool>(SERIALIZE_BASE, false)) {
				return;
			}

			builder.Write("location_home", locationHome);
			builder.Write("description", description);
			builder.Write("platform", platform);
			builder.WriteCollection<UserPlatform>("platforms", platforms);
			builder.Write("profile", profile);
			builder.Write("profilePrivate", profilePrivate);
		}

		/// <summary>
		/// Reads all User keys without consulting the flag.
		/// </summary>
		public override void Deserialize(Parser parser) {
			base.Deserialize(parser);

			locationHome = parser.Read<HomeLocation>("location_home");
			description = parser.ReadString("description", false);
			platform = (PlatformType)parser.ReadEnum(typeof(PlatformType), "platform");
			platforms = parser.ReadCollection<UserPlatform>("platforms");
			profile = parser.Read<UserProfile>("profile");
			profilePrivate = parser.Read<UserPrivateProfile>("profilePrivate");
		}

		#endregion

	}
}
