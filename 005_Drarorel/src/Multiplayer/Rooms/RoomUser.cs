/*
 * Wraps a TUser with per-room state: role, status, readiness, leave mode and time, latency and
 * client version. Identity properties forward to the wrapped user, so they throw when no user is
 * set. Only access time, client version, status, role, latency and the user are serialized. Leave
 * data, readiness and the last request ID live for the session and are reset by OnReconnect.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Users;
using Drarorel.Principal;
using Drarorel.Serialization;
using System;

namespace Drarorel.Multiplayer.Rooms
{
	[Serializable]
	public class RoomUser<TUser> : Serializable, IUser where TUser : User, new()
	{
		#region Members

		private DateTime accessTime;
		private string clientVersion;
		[NonSerialized]
		private RoomLeaveMode leaveMode;
		[NonSerialized]
		private DateTime leaveTime;
		/// <summary>
		/// -1 means no request seen; both constructors and OnReconnect restore it.
		/// </summary>
		[NonSerialized]
		private long lastRequestID;
		[NonSerialized]
		protected bool isReady;
		protected RoomUserStatus status;
		protected RoomUserRole role;
		private int latency;
		private TUser user;

		#endregion Members

		#region CTR

		/// <summary>
		/// Leaves user null until the User setter or Deserialize fills it.
		/// </summary>
		public RoomUser()
		{ this.lastRequestID = -1; }

		public RoomUser(TUser user, RoomUserRole role = RoomUserRole.Player, RoomUserStatus status = RoomUserStatus.None)
		{
			this.lastRequestID = -1;
			this.user = user;
			this.role = role;
			this.status = status;
			this.accessTime = DateTime.UtcNow;
		}

		#endregion CTR

		#region Properties

		public long UserID
		{ get { return this.user.UserID; } }

		public string Nick
		{ get { return this.user.Nick; } }

		public string Domain
		{ get { return this.user.Domain; } }

		public string GeoLocationAlpha3
		{ get { return this.user.GeoLocationAlpha3; } }

		public int Version
		{ get { return this.user.Version; } }

		public DateTime AccessTime
		{
			get { return this.accessTime; }
			set { this.accessTime = value; }
		}

		public string ClientVersion
		{
			get { return this.clientVersion; }
			set { this.clientVersion = value; }
		}

		/// <summary>
		/// leaveTime is stamped only on the first change away from None. Switching between two
		/// leave modes keeps the original time, and setting None again does not clear it.
		/// </summary>
		public RoomLeaveMode LeaveMode
		{
			get { return this.leaveMode; }
			set
			{
				if (this.leaveMode == RoomLeaveMode.None && value != RoomLeaveMode.None)
					this.leaveTime = DateTime.UtcNow;
				this.leaveMode = value;
			}
		}

		public long LastRequestID
		{ get { return this.lastRequestID; } }

		public TUser User
		{
			get { return this.user; }
			set { this.user = value; }
		}

		public bool IsLeft
		{ get { return this.leaveMode != RoomLeaveMode.None; } }

		public DateTime LeaveTime
		{
			get { return this.leaveTime; }
			set { this.leaveTime = value; }
		}

		public RoomUserStatus Status
		{
			get { return this.status; }
			set { this.status = value; }
		}

		public RoomUserRole Role
		{
			get { return this.role; }
			set { this.role = value; }
		}

		public bool IsReady
		{
			get { return this.isReady; }
			set { this.isReady = value; }
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Returns the user to a present, not-ready state with no leave time and no last request,
		/// so a rejoin starts fresh.
		/// </summary>
		public virtual void OnReconnect()
		{
			this.leaveMode = RoomLeaveMode.None;
			this.leaveTime = DateTime.MinValue;
			this.lastRequestID = -1;
			this.isReady = false;
		}

		#region IUser Members

		/// <summary>
		/// Both IUser checks here always return false.
		/// </summary>
		public bool IsReceived(long rid)
		{
			return false;
		}

		public bool IsFriend(long userID)
		{ return false; }

		public CustomList GetTrace(int version)
		{ return this.user.GetTrace( version ); }

		public void FillTrace(CustomList user)
		{ this.user.FillTrace( user ); }

		/// <summary>
		/// Builds a flat display table that also includes the non-serialized readiness and leave
		/// fields; enum values are stored as their names.
		/// </summary>
		public CustomTable To()
		{
			var table = new CustomTable();
			table.Add( "nick", user.Nick );
			table.Add( "country", user.GeoLocationAlpha3 );
			table.Add( "isReady", isReady );
			table.Add( "accessTime", accessTime );
			table.Add( "leaveTime", leaveTime );
			table.Add( "leaveMode", leaveMode.ToString() );
			table.Add( "clientVersion", ClientVersion );
			table.Add( "latency", latency );
			table.Add( "status", status.ToString() );

			return table;
		}

		#endregion IUser Members

		#region Serializable Members

		/// <summary>
		/// The connection entry is always ConnectionType.Room; the instance holds no such field.
		/// </summary>
		public override void Serialize(Builder builder)
		{
			builder.Write( "accessTime", this.accessTime );
			builder.Write( "clientVersion", this.clientVersion );
			builder.Write( "status", this.status );
			builder.Write( "role", this.role );
			builder.Write( "connection", ConnectionType.Room );
			builder.Write( "latency", this.latency );
			builder.Write( "user", this.user );
		}

		public override void Deserialize(Parser parser)
		{
			this.accessTime = parser.ReadDateTime( "accessTime" );
			this.clientVersion = parser.ReadString( "clientVersion", false );
			this.status = (RoomUserStatus)parser.ReadEnum( typeof( RoomUserStatus ), "status" );
			this.role = (RoomUserRole)parser.ReadEnum( typeof( RoomUserRole ), "role" );
			// Reads the connection value and discards it.
			parser.ReadEnum( typeof( ConnectionType ), "connection" );
			this.latency = parser.ReadInt32( "latency" );
			this.user = parser.Read<TUser>( "user" );
		}

		#endregion Serializable Members

		#endregion Methods
	}
}
