/*
 * Holds the outcome of a login: user ID, login flag, granted permissions, access token and its
 * expiry, next to the error, cancel and raw reply fields of the base result. Three constructors
 * cover an error with a login flag, a full success, and a reply with raw data but no user or
 * token. Fields that a constructor skips keep their defaults.
 */
using System;
using System.Collections.Generic;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Providers.SocialNetworking.Facebook
{
	public class FacebookSocialLoginResult : FacebookSocialResult
	{
		private IEnumerable<string> grantedPermissions;
		private string accessToken;
		private DateTime accessTokenExpireTime;
		private bool isLoggedIn;
		private string userID;

		/// <summary>
		/// Here and in the last constructor, accessTokenExpireTime stays default(DateTime), which
		/// is DateTime.MinValue, and the user ID, token and permissions stay null.
		/// </summary>
		public FacebookSocialLoginResult(string error, bool isLoggedIn)
		{
			this.error = error;
			this.isLoggedIn = isLoggedIn;
		}

		public FacebookSocialLoginResult(string userID, bool isLoggedIn, IEnumerable<string> grantedPermissions, string accessToken, DateTime accessTokenExpireTime, string error, bool cancelled, string rawResult, IDictionary<string, object> resultDictionary)
		{
			this.userID = userID;
			this.isLoggedIn = isLoggedIn;
			this.grantedPermissions = grantedPermissions;
			this.accessToken = accessToken;
			this.accessTokenExpireTime = accessTokenExpireTime;
			this.error = error;
			this.cancelled = cancelled;
			this.rawResult = rawResult;
			this.resultDictionary = resultDictionary;
		}

		public FacebookSocialLoginResult(string error, bool isLoggedIn, bool cancelled, string rawResult, IDictionary<string, object> resultDictionary)
		{
			this.isLoggedIn = isLoggedIn;
			this.error = error;
			this.cancelled = cancelled;
			this.rawResult = rawResult;
			this.resultDictionary = resultDictionary;
		}

		public string UserID => userID;

		public string AccessToken => accessToken;
		public DateTime AccessTokenExpireTime => accessTokenExpireTime;
		public IEnumerable<string> GrantedPermissions => grantedPermissions;

		public bool IsLoggedIn => isLoggedIn;

		public override void Serialize(Builder builder)
		{
			base.Serialize(builder);

			builder.Write(nameof(accessToken), accessToken);
			// The expiry is written as text from DateTime.ToString(), whose format follows the
			// current culture.
			builder.Write(nameof(accessTokenExpireTime), accessTokenExpireTime.ToString());
			builder.Write(nameof(isLoggedIn), isLoggedIn);
			builder.Write(nameof(error), error);
			builder.Write(nameof(cancelled), cancelled);
			builder.Write(nameof(rawResult), rawResult);
			builder.Write(nameof(grantedPermissions), grantedPermissions);
			builder.Write(nameof(resultDictionary), resultDictionary);
		}

		public override void Deserialize(Parser parser)
		{
			base.Deserialize(parser);
		}
	}
}
