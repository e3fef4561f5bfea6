/*
 * Records one product a user owns: its product ID, creation time, a starting value, a current
 * value and a free-form profile. Instances are built from a GameProduct, from stored fields or by
 * copy. They round-trip through Serialize and Deserialize using the same six keys.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Games;
using Drarorel.Runtime;
using Drarorel.Serialization;
using Drarorel.Utilities;
using System;

namespace Drarorel.Multiplayer.Users
{
	[Serializable]
	public class UserProduct : Serializable, IEntity<long>
	{
		#region Members

		public const string CACHE_KEY = "userProducts_";

		public const string SERIALIZE_PRODUCT = "s_p";

		protected long id;
		protected short productID;
		protected DateTime createTime;
		protected long origin;
		protected long current;
		protected Unknown profile;

		#endregion Members

		#region CTRs

		public UserProduct()
		{ }

		/// <summary>
		/// Both origin and current start at the product's Lifetime; id stays 0 until the ID setter
		/// assigns it.
		/// </summary>
		public UserProduct(GameProduct product, Unknown profile)
		{
			this.productID = product.ID;
			this.createTime = DateTime.UtcNow;
			this.origin = product.Lifetime;
			this.current = product.Lifetime;
			this.profile = profile;
		}

		public UserProduct(long id, short productID, DateTime createTime, long lifetime, long currentLifetime, Unknown profile)
		{
			this.id = id;
			this.productID = productID;
			this.createTime = createTime;
			this.origin = lifetime;
			this.current = currentLifetime;
			this.profile = profile;
		}

		public UserProduct(UserProduct product)
		{
			this.id = product.id;
			this.productID = product.productID;
			this.createTime = product.createTime;
			this.origin = product.origin;
			this.current = product.current;
			this.profile = product.profile;
		}

		#endregion CTRs

		#region Properties

		public long ID
		{
			get { return this.id; }
			set { this.id = value; }
		}

		/// <summary>
		/// Joins the product and instance IDs, so productID 7 and id 42 give "7-42".
		/// </summary>
		public string Key
		{ get { return this.ProductID + "-" + id; } }

		public short ProductID
		{ get { return this.productID; } }

		public DateTime CreateTime
		{ get { return this.createTime; } }

		public long OriginValue
		{ get { return this.origin; } }

		public long CurrentValue
		{ get { return this.current; } }

		public Unknown Profile
		{
			get { return this.profile; }
			set { this.profile = value; }
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Only current changes, so OriginValue still reports the starting value.
		/// </summary>
		public void SetCurrentValue(long value)
		{
			this.current = value;
		}

		#region ISerializable Members

		public override void Serialize(Builder builder)
		{
			builder.Write( "id", this.id );
			builder.Write( "productID", this.productID );
			builder.Write( "createTime", this.createTime );
			builder.Write( "origin", this.origin );
			builder.Write( "current", this.current );
			builder.Write( "profile", this.profile );
		}

		public override void Deserialize(Parser parser)
		{
			this.id = parser.ReadInt64( "id" );
			this.productID = parser.ReadInt16( "productID" );
			this.createTime = parser.ReadDateTime( "createTime" );
			this.origin = parser.ReadInt64( "origin" );
			this.current = parser.ReadInt64( "current" );
			this.profile = parser.ReadUnknown( "profile" );
		}

		#endregion ISerializable Members

		#endregion Methods
	}
}
