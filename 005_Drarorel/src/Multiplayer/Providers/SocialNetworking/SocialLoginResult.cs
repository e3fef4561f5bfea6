/*
 * Base login result holding a user ID, which is written and read under the key "user" rather than
 * the field name.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Providers.SocialNetworking
{
	public class SocialLoginResult : Serializable
	{
		protected string userID;
		public SocialLoginResult(string userID)
		{
			this.userID = userID;
		}

		public string UserID => userID;

		public override void Serialize(Builder builder)
		{
			builder.Write("user", userID);
		}

		public override void Deserialize(Parser parser)
		{
			userID = parser.ReadString("user");
		}
	}
}
