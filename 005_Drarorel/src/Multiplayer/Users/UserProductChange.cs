/*
 * Carries a change to one user's product: the user ID, an id, and a value the constructor takes as
 * the decrease in current lifetime. It implements ISerializable directly instead of deriving from
 * Serializable. It renders itself as text through Serializer using the current version info.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Games;
using Drarorel.Runtime;
using Drarorel.Serialization;
using System;

namespace Drarorel.Multiplayer.Users
{
	[Serializable]
	public class UserProductChange : ISerializable
	{
		#region Members

		private long userID;
		private long id;
		private long value;

		#endregion

		#region CTRs

		public UserProductChange() { }

		public UserProductChange(long userID, long id, long currentLifetimeDecrease)
		{
			this.userID = userID;
			this.id = id;
			this.value = currentLifetimeDecrease;
		}

		#endregion

		#region Property Methods

		public long UserID
		{
			get { return this.userID; }
			set { this.userID = value; }
		}

		public long ID
		{
			get { return this.id; }
			set { this.id = value; }
		}

		public long Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		#endregion

		#region ISerializable Members

		public void Serialize(Builder builder)
		{
			builder.Write( "userID", this.userID );
			builder.Write( "id", this.id );
			builder.Write( "value", this.value );
		}

		public void Deserialize(Parser parser)
		{
			this.userID = parser.ReadInt64( "userID" );
			this.id = parser.ReadInt64( "id" );
			this.value = parser.ReadInt64( "value" );
		}

		#endregion

		/// <summary>
		/// The text form comes from Serializer.ToString with VersionInfo.GetVersion() and a null
		/// third argument.
		/// </summary>
		public override string ToString()
		{
			return Serializer.ToString( this, VersionInfo.GetVersion(), null );
		}
	}
}
