using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Game
{
	/// <summary>
	/// One entry of the profile's skill-shot table: the id (SkillShotTypes) and its display name.
	/// </summary>
	public class SkillShot : ISerializable
	{
		private short id;
		private string name;

		public SkillShot()
		{
		}

		public short ID
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
		}

		public void Serialize(Builder builder)
		{
			builder.Write("id", id);
			builder.Write("name", name);
		}

		public void Deserialize(Parser parser)
		{
			id = parser.ReadInt16("id");
			name = parser.ReadString("name", false);
		}
	}
}
