/*
 * Wraps a serializable value with a key and an integer version. TableVersionedContent specializes
 * this for a read-only list of entities and indexes them by id and by key. Setting Value stamps a
 * new version from DateTimeUtil.SubtractMileniumSeconds and calls Build(true), which in the table
 * subclass rebuilds the index. Values set by a constructor or by Deserialize get no index until
 * Build is called.
 */
using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Games
{
	public class VersionedContent<T> : Serializable, IEntity<string>, IVersionedContent where T : ISerializable, new()
	{
		protected string key;
		protected int version;
		protected T value;
		public VersionedContent()
		{}
		public VersionedContent(string key, int version, T value)
		{
			this.key = key;
			this.version = version;
			this.value = value;
		}
		public string ID
		{
			get { return key; }
			set { key = value; }
		}
		public string Key
		{
			get { return key; }
			set { key = value; }
		}
		public int Version
		{
			get { return version; }
			set { version = value; }
		}
		public T Value
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value;
				version = DateTimeUtil.SubtractMileniumSeconds();
				Build(true);
			}

		}

		public TValue GetValue<TValue>() where TValue : class, ISerializable
		{
			// The cast goes through object, so it throws InvalidCastException when the stored
			// value is not a TValue. A null value comes back as null.
			return (TValue)(object)Value;
		}
		
		public virtual void Build(bool reload = false)
		{

		}
		public override void Serialize(Builder builder)
		{
			builder.Write("key", key);
			builder.Write("version", version);
			builder.Write("value", value);
		}
		public override void Deserialize(Parser parser)
		{
			key = parser.ReadString("key", false);
			version = parser.ReadInt32("version");
			value = parser.Read<T>("value");
		}
	}
	public class TableVersionedContent<TID, T> : VersionedContent<ReadOnlyCollection<T>> where TID : System.IComparable, System.IConvertible, System.IFormattable where T : class, IEntity<TID>, new()
	{
		[System.NonSerialized]
		protected Collections.Table<TID, string, T> indexer;

		public TableVersionedContent()
		{ }

		public TableVersionedContent(string key, int version, ReadOnlyCollection<T> value) : base(key, version, value) { }

		public override void Build(bool reload = false)
		{
			// The index is rebuilt when reload is forced or when no index exists yet. A null value
			// leaves any earlier index in place.
			if (reload || indexer == null)
			{
				if (value != null)
				{
					indexer = value.To<TID,T>();
				}
			}
		}

		public T Find(string key)
		{
			// A null or empty key, or a missing index, gives null without searching.
			return StringUtil.IsNullOrEmpty(key) || indexer == null ? null : indexer.GetValueByRef(key);
		}
		public T Find(TID id)
		{
			// When the index is null or empty this returns default(T), which is null because T is
			// a class.
			return CollectionUtil.IsNullOrEmpty(indexer) ? default(T) : indexer.GetValue(id);
		}

		public TID ToID(string key)
		{
			var e = Find(key);
			return e == null ? default(TID) : e.ID;
		}

		public string ToKey(TID id)
		{
			var e = Find(id);
			return e == null ? null : e.Key;
		}
	}
}
