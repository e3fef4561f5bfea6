/*
 * Holds a currency record made of an id, a key and a name. It can be filled from a data reader row
 * through Read, or round-tripped through Builder and Parser. The properties have no setters, so
 * the fields change only through the constructor, Read or Deserialize.
 */
using Drarorel.Data;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer
{
	public class Currency : Serializable, IEntity<short>, IDataReadable, ISerializable
	{
		private short id;
		private string key;
		private string name;
		public Currency()
		{ }
		public Currency(short id, string key, string name)
		{
			this.id = id;
			this.key = key;
			this.name = name;
		}
		public short ID
		{
			get { return id; }
		}
		public string Key
		{
			get { return key; }
		}
		public string Name
		{
			get { return name; }
		}
		public void Read(IDataReader reader)
		{
			// Read expects columns named id, key and name, and it reads id as a 16-bit value to
			// match the short ID.
			id = reader.GetInt16("id");
			key = reader.GetString("key", false);
			name = reader.GetString("name", false);
		}
		/// <summary>
		/// Writes the state into given builder
		/// </summary>
		public override void Serialize(Builder builder)
		{
			// These names must stay the same as the ones Deserialize reads back.
			builder.Write("id", id);
			builder.Write("key", key);
			builder.Write("name", name);
		}
		/// <summary>
		/// Reads the state from given parser
		/// </summary>
		public override void Deserialize(Parser parser)
		{
			id = parser.ReadInt16("id");
			key = parser.ReadString("key", false);
			name = parser.ReadString("name", false);
		}
	}
}
