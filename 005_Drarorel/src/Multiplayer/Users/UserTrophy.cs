/*
 * Records a trophy a user holds as a short ID with its creation time. The ID is also exposed as a
 * string Key for IEntity<short>, and both fields are serialized.
 */
using Drarorel.Collections;
using Drarorel.Serialization;
using System;

namespace Drarorel.Multiplayer.Users
{
	[Serializable]
	public class UserTrophy : Serializable, IEntity<short>
	{
		#region Members

		protected short id;
		protected DateTime createTime;

		#endregion Members

		#region CTRs

		public UserTrophy()
		{ }

		public UserTrophy(short id, DateTime createTime)
		{
			this.id = id;
			this.createTime = createTime;
		}

		public UserTrophy(UserTrophy trophy)
		{
			this.id = trophy.ID;
			this.createTime = trophy.createTime;
		}

		#endregion CTRs

		#region Properties

		public short ID
		{ get { return this.id; } }

		/// <summary>
		/// The ID as text, so ID 12 gives "12".
		/// </summary>
		public string Key
		{ get { return this.id.ToString(); } }

		public DateTime CreateTime
		{
			get { return this.createTime; }
		}

		#endregion Properties

		#region ISerializable Members

		public override void Serialize(Builder builder)
		{
			builder.Write( "id", this.id );
			builder.Write( "createTime", this.createTime );
		}

		public override void Deserialize(Parser parser)
		{
			this.id = parser.ReadInt16( "id" );
			this.createTime = parser.ReadDateTime( "createTime" );
		}

		#endregion ISerializable Members
	}
}
