/*
 * Adds a server auth code to a social login result; only the inherited user ID is serialized,
 * under "user".
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Providers.SocialNetworking.Google
{
	public class GoogleSocialLoginResult : SocialLoginResult
	{
		private string serverAuthCode;
		public GoogleSocialLoginResult(string userID, string serverAuthCode) : base(userID)
		{
			this.serverAuthCode = serverAuthCode;
		}

		public string ServerAuthCode => serverAuthCode;
	}
}
