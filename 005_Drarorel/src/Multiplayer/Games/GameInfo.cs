/*
 * Base record for a game, holding its id, key, name, type, creation time and default stage. It can
 * be loaded from a data reader row through Read or round-tripped through Builder and Parser. The
 * fields are protected so GameModel can fill them. ID has no setter, so id changes only through
 * Read, Deserialize or a derived class.
 */
using Drarorel.Data;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Games
{
	public class GameInfo : Serializable, IEntity<int>, IDataReadable
	{
		public const string CACHE_KEY = "gameInfos";
		protected int id;
		protected string key;
		protected string name;
		protected GameType type;
		protected System.DateTime createTime;
		protected short stageID;
		public GameInfo()
		{ }
		public int ID
		{
			get
			{
				return id;
			}
		}
		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
			}
		}
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				 name = value;
			}
		}
		public GameType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}
		public System.DateTime CreateTime
		{
			get
			{
				return createTime;
			}
			set
			{
				createTime = value;
			}
		}
		public short DefaultStageID
		{
			get
			{
				return stageID;
			}
			set
			{
				 stageID = value;
			}
		}
		/// <summary>
		/// Read is virtual so a derived class can read more columns. The row column here is
		/// defaultStageID, while Serialize and Deserialize use the name stageID, so the two forms
		/// do not share field names.
		/// </summary>
		public virtual void Read(IDataReader reader)
		{
			id = reader.GetInt32("id");
			key = reader.GetString("key", false);
			name = reader.GetString("name", false);
			type = reader.GetEnum<GameType>("type");
			createTime = reader.GetDateTime("createTime");
			stageID = reader.GetInt16("defaultStageID");
		}
		public override void Serialize(Builder builder)
		{
			builder.Write("id", id);
			builder.Write("key", key);
			builder.Write("name", name);
			builder.Write("type", type);
			builder.Write("createTime", createTime);
			// stageID holds the value exposed as DefaultStageID.
			builder.Write("stageID", stageID);
		}
		public override void Deserialize(Parser parser)
		{
			id = parser.ReadInt32("id");
			key = parser.ReadString("key", false);
			name = parser.ReadString("name", false);
			type = (GameType)parser.ReadEnum(typeof(GameType), "type");
			createTime = parser.ReadDateTime("createTime");
			stageID = parser.ReadInt16("stageID");
		}
	}
}
