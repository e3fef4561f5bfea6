/*
 * Returns the outcome of a user lookup: the user, an IP address, other users seen at that address
 * and any ban, written after the base Result fields.
 */
using System;
using Drarorel.Collections;
using Drarorel.Results;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users.Results {
	[Serializable]
	public class UserInfoResult : Result<UserInfoResult, UserInfoResult.ErrorType> {

		/// <summary>
		/// Error codes stored as a byte; values 4 to 9 are not defined.
		/// </summary>
		public enum ErrorType : byte {
			None = 0,
			Error = 1,
			NotExists = 2,
			IsGuest = 3,
			SessionBad = 10,
            PermissionDenied = 11
		}

		private User user;
		private string ipAddress;
		private Collection<UserBase> usersByIpAddress;
		private UserBan userBlocked;

		#region ctor

		public UserInfoResult() {
		}

		public UserInfoResult(User user, string ipAddress, Collection<UserBase> usersByIpAddress, UserBan userBlocked) {
			this.user = user;
			this.ipAddress = ipAddress;
			this.usersByIpAddress = usersByIpAddress;
			this.userBlocked = userBlocked;
		}

		#endregion

		#region properties

		public User User {
			get { return user; }
		}
		public string IpAddress {
			get { return ipAddress; }
		}
		public Collection<UserBase> UsersByIpAddress {
			get { return usersByIpAddress; }
		}
		public UserBan UserBlocked {
			get { return userBlocked; }
		}

        #endregion

		#region interface

		public override void Serialize(Builder builder) {
			base.Serialize(builder);
            // The "s_b" flag (User.SERIALIZE_BASE) is off while the user is written, so
            // User.Serialize writes all its fields; switching it on afterwards makes any User
            // entries in usersByIpAddress stop after their UserBase fields, and it stays on for
            // userBlocked.
            builder.Param_Add("s_b", false);
            builder.Write("user", user);
			builder.Write("ipAddress", ipAddress);
            builder.Param_Add("s_b", true);
            builder.WriteArray("usersByIpAddress", usersByIpAddress);
			builder.Write("userBlocked", userBlocked);
		}

		public override void Deserialize(Parser parser) {
			// Reads every key without looking at the flag, which only trims what the writer sends.
			base.Deserialize(parser);
			user = parser.Read<User>("user");
			ipAddress = parser.ReadString("ipAddress", false);
			usersByIpAddress = parser.ReadCollection<UserBase>("usersByIpAddress");
			userBlocked = parser.Read<UserBan>("userBlocked");
		}

		#endregion

	}
}
