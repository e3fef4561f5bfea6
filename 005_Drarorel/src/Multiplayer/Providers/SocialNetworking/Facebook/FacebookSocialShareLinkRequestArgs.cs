/*
 * Carries the four values of a link share request: content URL, title, description and photo URL.
 * It round-trips them through Serialize and Deserialize in the same order.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Providers.SocialNetworking.Facebook
{
	public class FacebookSocialShareLinkRequestArgs : Serializable
	{
		private string contentURL;
		private string contentTitle;
		private string contentDescription;
		private string photoURL;

		public FacebookSocialShareLinkRequestArgs(string contentUrl, string contentTitle, string contentDescription, string photoUrl)
		{
			// Constructor parameters spell Url, but the fields, and so the serialized keys
			// "contentURL" and "photoURL", spell URL.
			contentURL = contentUrl;
			this.contentTitle = contentTitle;
			this.contentDescription = contentDescription;
			photoURL = photoUrl;
		}

		public string ContentUrl => contentURL;

		public string ContentTitle => contentTitle;

		public string ContentDescription => contentDescription;

		public string PhotoUrl => photoURL;

		public override void Serialize(Builder builder)
		{
			builder.Write(nameof(contentURL), contentURL);
			builder.Write(nameof(contentTitle), contentTitle);
			builder.Write(nameof(contentDescription), contentDescription);
			builder.Write(nameof(photoURL), photoURL);
		}

		public override void Deserialize(Parser parser)
		{
			// Reads in the order Serialize writes, by the same nameof keys.
			contentURL = parser.ReadString(nameof(contentURL));
			contentTitle = parser.ReadString(nameof(contentTitle));
			contentDescription = parser.ReadString(nameof(contentDescription));
			photoURL = parser.ReadString(nameof(photoURL));
		}
	}
}
