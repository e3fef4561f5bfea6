/*
 * Holds a game's versioned content: setting, profile, trace, CDN descriptor, actions, products and
 * trophies. Each item is wrapped in a VersionedContent or TableVersionedContent that carries a
 * version number. Clone builds a copy that keeps table and profile content only when it is newer
 * than the version the caller reports. Merge overlays the non-null content of another model.
 * FindContent and Find look up entries in a separate contents table by key. Serialize and
 * Deserialize cover the inherited and typed fields, not the contents table.
 */
using Drarorel.Serialization;
using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Multiplayer.Servers;
using Drarorel.Data;
using System;
using Drarorel.Tracing;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Games
{
	/// <summary>
	/// These keys select the cast in FindContent and match ContentVersion entries in Clone. Clone
	/// compares keys without regard to case, but the FindContent switch needs an exact match.
	/// </summary>
	public class GameContentKeys
	{
		public const string SETTING = "setting";
		public const string PROFILE = "profile";
		public const string TRACE = "trace";
		public const string CDN = "cdn";
		public const string ACTIONS = "actions";
		public const string PRODUCTS = "products";
		public const string TROPHIES = "trophies";
	}
	/// <summary>
	/// Products and trophies must be entity types keyed by short, because
	/// TableVersionedContent&lt;short, T&gt; indexes them. TProfile only needs to be serializable.
	/// </summary>
	[System.Serializable]
	public class GameModel<TProfile, TProduct, TTrophy> : GameInfo
		where TProfile : ISerializable, new()
		where TProduct : GameProduct, new()
		where TTrophy : GameTrophy, new()
	{
		public const string CACHE_KEY_GAME = "game";
		protected Table<string, IVersionedContent> contents = new Table<string, IVersionedContent>();
		protected VersionedContent<GameSetting> setting;
		protected VersionedContent<TProfile> profile;
		protected VersionedContent<TraceDescriptor> trace;
		protected VersionedContent<CdnDescriptor> cdn;
		protected TableVersionedContent<short, GameAction> actions;
		protected TableVersionedContent<short, TProduct> products;
		protected TableVersionedContent<short, TTrophy> trophies;
		public GameModel()
		{}
		public GameModel(int gameID, string key, GameType type, string name)
		{
			id = gameID;
			this.key = key;
			this.type = type;
			this.name = name;
		}
		public GameSetting Setting
		{
			// Each accessor returns null, or default for TProfile, when its wrapper is absent. A
			// clone that left out unchanged content therefore reports null for it.
			get { return setting == null ? null : setting.Value; }
		}
		public TProfile Profile
		{
			get { return profile == null ? default(TProfile) : profile.Value; }
		}
		public TraceDescriptor Trace
		{
			get { return trace == null ? null : trace.Value; }
		}
		public CdnDescriptor Cdn
		{
			get { return cdn == null ? null : cdn.Value; }
		}
		public ReadOnlyCollection<GameAction> Actions
		{
			get { return actions == null ? null : actions.Value; }
		}
		public ReadOnlyCollection<TTrophy> Trophies
		{
			get { return trophies == null ? null : trophies.Value; }
		}
		public ReadOnlyCollection<TProduct> Products
		{
			get { return products == null ? null : products.Value; }
		}
		public ReadOnlyCollection<string> CustomContensKeys
		{
			// When contents is null an empty collection is returned. Otherwise the keys are copied
			// into a new collection on every call.
			get { return contents == null ? Collection<string>.Empty : new Collection<string>(contents.Keys); }
		}
		public GameModel<TProfile, TProduct, TTrophy> Clone(IUser user, string settingKey, Collection<ContentVersion> entries, bool onlyEnabled = false)
		{
			// The constructor does not set createTime and stageID, so Clone copies them here
			// before choosing which content to carry over.
			var game = new GameModel<TProfile, TProduct, TTrophy>(id, key, type, name);
			game.createTime = createTime;
			game.stageID = stageID;
			// A null entries list is replaced by an empty one so the Find calls below can still
			// run.
			if (entries == null)
			{
				entries = new Collection<ContentVersion>();
			}
			if( IsModified(products, entries.Find(ev => StringUtil.IsEquals(ev.Key,GameContentKeys.PRODUCTS,true))))
            {
				game.products = products;
			}
			// The profile is matched under "profile-public", not under the PROFILE key constant.
			if (IsModified(profile, entries.Find(ev => StringUtil.IsEquals(ev.Key, "profile-public", true))))
			{
				game.profile = profile;
			}
			if (IsModified(trophies, entries.Find(ev => StringUtil.IsEquals(ev.Key, GameContentKeys.TROPHIES, true))))
			{
				game.trophies = trophies;
			}
			if (IsModified(actions, entries.Find(ev => StringUtil.IsEquals(ev.Key, GameContentKeys.ACTIONS, true))))
			{
				game.actions = actions;
			}
			// Setting, trace and cdn are not version-checked here. The overridable getters decide
			// what is kept, and the base getters return the current wrapper unchanged.
			game.setting = GetSetting(entries.Find(ev => StringUtil.IsEquals(ev.Key, GameContentKeys.SETTING, true)), settingKey);
			game.trace = GetTrace(entries.Find(ev => StringUtil.IsEquals(ev.Key, GameContentKeys.TRACE, true)), user);
			game.cdn = GetCdn(entries.Find(ev => StringUtil.IsEquals(ev.Key, GameContentKeys.CDN, true)), user);
			return game;
		}
		protected bool IsModified(IVersionedContent vc, ContentVersion version)
		{
			// Missing content never counts as modified. A null entry or one with a version of 0 or
			// less always counts as modified. For example, content at version 120 against an entry
			// of 100 is modified, but against 120 or 150 it is not.
			if (vc == null)
			{
				return false;
			}
			return version == null || version.Version <= 0 || vc.Version > version.Version;
		}
		protected virtual VersionedContent<TraceDescriptor> GetTrace(ContentVersion ev, IUser user)
		{
			return trace;
		}
		protected virtual VersionedContent<CdnDescriptor> GetCdn(ContentVersion ev, IUser user)
		{
			return cdn;
		}
		protected virtual VersionedContent<GameSetting> GetSetting(ContentVersion ev, string s)
		{
			return setting;
		}
		protected virtual TableVersionedContent<short, GameAction> GetActions(ContentVersion ev, bool enabledOnly = true)
		{
			return actions;
		}
		public virtual void Merge(GameModel<TProfile, TProduct, TTrophy> from, CustomTable props)
		{
			// Identity fields are copied unconditionally. Each content wrapper is replaced only
			// when the source has one, so a partial model overwrites just what it carries.
			// createTime, stageID and the contents table are left as they are.
			if (from == null)
			{
				throw new ArgumentNullException("from");
			}
			id = from.id;
			key = from.key;
			name = from.name;
			type = from.type;
			if (from.setting != null)
			{
				setting = from.setting;
			}
			if (from.profile != null)
			{
				profile = from.profile;
			}
			if (from.products != null)
			{
				products = from.products;
			}
			if (from.trophies != null)
			{
				trophies = from.trophies;
			}
			if (from.trace != null)
			{
				trace = from.trace;
			}
			if (from.cdn != null)
			{
				cdn = from.cdn;
			}
			if (from.actions != null)
			{
				actions = from.actions;
			}
		}

		public T FindContent<T>(string key) where T : class,IVersionedContent
		{
			// Returns null both when the key is absent and when the stored entry is not a T.
			IVersionedContent iv;
			return contents.TryGetValue(key, out iv) ? iv as T : null;
        }
		public IVersionedContent FindContent(string key)
		{
			// For the seven known keys, the entry is cast to the wrapper type that key should
			// hold, so an entry of another type comes back as null. Any other key returns the raw
			// entry from GetValue.
			switch (key)
			{
				case GameContentKeys.SETTING:
					{
						return contents.GetValue(key) as VersionedContent<GameSetting>;
					}
                case GameContentKeys.PROFILE:
					{
						return contents.GetValue(key) as VersionedContent<TProfile>;
					}
				case GameContentKeys.TRACE:
					{
						return contents.GetValue(key) as VersionedContent<TraceDescriptor>;
					}
				case GameContentKeys.CDN:
					{
						return contents.GetValue(key) as VersionedContent<CdnDescriptor>;
					}
				case GameContentKeys.ACTIONS:
					{
						return contents.GetValue(key) as TableVersionedContent<short, GameAction>;
					}
				case GameContentKeys.PRODUCTS:
					{
						return contents.GetValue(key) as TableVersionedContent<short, TProduct>;
					}
				case GameContentKeys.TROPHIES:
					{
						return contents.GetValue(key) as TableVersionedContent<short, TTrophy>;
					}
			}
			return contents.GetValue(key);
		}
		/// <summary>
		/// Finds game content by key and returns as generic type
		/// </summary>
		public T Find<T>(string key) where T : Serialization.ISerializable, new()
		{
			// A missing key gives default(T). A stored CustomTable is written out as JSON text and
			// parsed back as T, which turns a generic table into the typed model. Any other value
			// is cast directly and throws InvalidCastException if it is not a T.
			IVersionedContent c;
			if (!contents.TryGetValue(key, out c))
			{
				return default(T);
			}
			var val = c.GetValue<ISerializable>();
			if (val is CustomTable)
			{
				return Serializer.FromJson<T>(CustomTable.ToString(val as CustomTable, false));
			}

			return (T)val;
		}
		/// <summary>
		/// Writes the state into given builder
		/// </summary>
		public override void Serialize(Builder builder)
		{
			// Base fields go first, then the content wrappers in a fixed order, each under its own
			// name.
			base.Serialize(builder);
			builder.Write("actions", actions);
			builder.Write("setting", setting);
			builder.Write("profile", profile);
			builder.Write("products", products);
			builder.Write("trophies", trophies);
			builder.Write("trace", trace);
			builder.Write("cdn", cdn);
		}
		/// <summary>
		/// Reads the state from given parser
		/// </summary>
		public override void Deserialize(Parser parser)
		{
			base.Deserialize(parser);
			// Each wrapper is read back with the same concrete generic type it was written with. A
			// retyped field therefore needs the same change in Serialize.
			actions = parser.Read<TableVersionedContent<short, GameAction>>("actions");
			setting = parser.Read<VersionedContent<GameSetting>>("setting");
			profile = parser.Read<VersionedContent<TProfile>>("profile");
			products = parser.Read<TableVersionedContent<short, TProduct>>("products");
			trophies = parser.Read<TableVersionedContent<short, TTrophy>>("trophies");
			trace = parser.Read<VersionedContent<TraceDescriptor>>("trace");
			cdn = parser.Read<VersionedContent<CdnDescriptor>>("cdn");
		}
	}
}
