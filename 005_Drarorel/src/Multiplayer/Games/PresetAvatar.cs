/*
 * Describes a selectable avatar by id, gender and image address. The values are set only by the
 * constructor or by Deserialize, since the properties have no setters.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Games
{
	public class PresetAvatar : Serializable
	{
		private string avatarID;
		private Users.GenderType gender;
		private string url;

		public PresetAvatar()
		{ }

		public PresetAvatar(string avatarID, Users.GenderType gender, string url)
		{
			this.avatarID = avatarID;
			this.gender = gender;
			this.url = url;
		}

		public string AvatarID
		{
			get { return avatarID; }
		}

		public Users.GenderType Gender
		{
			get { return gender; }
		}

		public string Url
		{
			get { return this.url; }
		}

		public override void Serialize(Builder builder)
		{
			builder.Write("avatarID", this.avatarID);
			builder.Write("gender", this.gender);
			builder.Write("url", this.url);
		}

		public override void Deserialize(Parser parser)
		{
			this.avatarID = parser.ReadString("avatarID", false);
			// ReadEnum returns the value as an object, so it is cast to GenderType.
			this.gender = (Multiplayer.Users.GenderType)parser.ReadEnum(typeof(Multiplayer.Users.GenderType), "gender");
			this.url = parser.ReadString("url", false);
		}
	}
}
