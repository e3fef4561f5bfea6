using Drarorel.Multiplayer.Users;
using Drarorel.Principal;
using Drarorel.Serialization;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.Channels.Results
{
	#region ConnectState

	/// <summary>
	/// Represents an user logic object used by authentication process.
	/// Implements <see cref="Drarorel.Serialization.Serializable"/>, combination of
	/// <see cref="Drarorel.Serialization.ISerializable"/> and <see cref="Drarorel.Serialization.IJsonSerializable"/>
	/// </summary>
	public class ConnectState : Serializable
	{
		#region Fields

		/// <summary>
		/// Status is the outcome field; code, subCode and message add detail to it, and ban is only
		/// set for a banned outcome.
		/// </summary>
		private ConnectStatusType status;
		private int code;
		private int subCode;
		private string message;
		private UserBan ban;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ConnectState class.
		/// </summary>
		public ConnectState()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ConnectState class.
		/// </summary>
		public ConnectState(ConnectStatusType status, string message)
		{
			this.status = status;
			this.message = message;
		}

		/// <summary>
		/// Sets only status and ban, so code and subCode stay 0 and message stays null.
		/// </summary>
		public ConnectState(UserBan ban)
		{
			status = ConnectStatusType.Banned;
			this.ban = ban;
		}

		/// <summary>
		/// Initializes a new instance of the ConnectState class.
		/// </summary>
		public ConnectState(ConnectStatusType status, int code, int subCode, string message, UserBan ban)
		{
			this.status = status;
			this.code = code;
			this.subCode = subCode;
			this.message = message;
			this.ban = ban;
		}
		#endregion

		#region Overriden Public Methods

		/// <summary>
		/// Serializing
		/// </summary>
		public override void Serialize(Builder builder)
		{
			// The keys written here must match the keys read in Deserialize, because the parser
			// looks each value up by key.
			builder.Write("status", status);
			builder.Write("code", code);
			builder.Write("subCode", subCode);
			builder.Write("message", message);
			builder.Write("ban", ban);
		}

		/// <summary>
		/// Deserializing
		/// </summary>
		public override void Deserialize(Parser parser)
		{
			// The status is read as an enum of ConnectStatusType, so a value the client does not
			// know will not map to a named member.
			status = (ConnectStatusType)parser.ReadEnum(typeof(ConnectStatusType), "status");
			code = parser.ReadInt32("code");
			subCode = parser.ReadInt32("subCode");
			message = parser.ReadString("message", false);
			ban = parser.Read<UserBan>("ban");
		}
		#endregion

		#region Public Properties

		public ConnectStatusType Status
		{
			get { return status; }
			set { status = value; }
		}

		public int Code
		{
			get { return code; }
			set { code = value; }
		}

		public int SubCode
		{
			get { return subCode; }
			set { subCode = value; }
		}

		public string Message
		{
			get { return message; }
			set { message = value; }
		}
		public UserBan Ban
		{
			get { return ban; }
			set { ban = value; }
		}


		#endregion
	}
	#endregion

	#region ConnectInternalResult

	/// <summary>
	/// Same shape as ConnectResult but with no user; the ConnectResult constructor that takes one
	/// of these copies its state, server and sessionID.
	/// </summary>
	public class ConnectInternalResult : Serializable
	{
		#region Fields

		private ConnectState state;
		private ServerDescriptor server;
		private string sessionID;
		private Collection<long> friendIDs;
		private NetworkIdentifier nid;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the ConnectInternalResult class.
		/// </summary>
		public ConnectInternalResult()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ConnectInternalResult class.
		/// </summary>
		public ConnectInternalResult(ConnectState state)
		{
			// Built for a failed or refused connection: server, session, friend IDs and network
			// identifier stay null.
			this.state = state;
		}

		/// <summary>
		/// Initializes a new instance of the ConnectInternalResult class.
		/// </summary>
		public ConnectInternalResult(ServerDescriptor server, string sessionID)
		{
			// Built for a successful connection: state stays null, so callers can't assume State
			// is always present.
			this.server = server;
			this.sessionID = sessionID;
		}

		#endregion

		#region Overriden Public Methods

		/// <summary>
		/// Serializing
		/// </summary>
		public override void Serialize(Builder builder)
		{
			builder.Write("state", state);
			builder.Write("server", server);
			builder.Write("sessionID", sessionID);
			// Friend IDs go out as a collection of 64-bit integers and must be read back with
			// ReadCollectionInt64 under the same key.
			builder.WriteCollectionInt64("friendIDs", friendIDs);
			builder.Write("nid", nid);
		}

		/// <summary>
		/// Deserializing
		/// </summary>
		public override void Deserialize(Parser parser)
		{
			state = parser.Read<ConnectState>("state");
			server = parser.Read<ServerDescriptor>("server");
			sessionID = parser.ReadString("sessionID", false);
			friendIDs = parser.ReadCollectionInt64("friendIDs");
			nid = parser.Read<NetworkIdentifier>("nid");
		}

		#endregion

		#region Public Properties

		public ConnectState State
		{
			get { return state; }
			set { state = value; }
		}
		public ServerDescriptor Server
		{
			get { return server; }
			set { server = value; }
		}
		public string SessionID
		{
			get { return sessionID; }
			set { sessionID = value; }
		}
		public Collection<long> FriendIDs
		{
			get { return friendIDs; }
			set { friendIDs = value; }
		}
		public NetworkIdentifier Nid
		{
			get { return nid; }
			set { nid = value; }
		}
		#endregion
	}
	#endregion

	#region ConnectResult

	/// <summary>
	/// Represents an user logic object used by authentication process.
	/// Implements <see cref="Drarorel.Serialization.Serializable"/>, combination of
	/// <see cref="Drarorel.Serialization.ISerializable"/> and <see cref="Drarorel.Serialization.IJsonSerializable"/>
	/// </summary>
	[System.Serializable]
	public class ConnectResult<TUser> : Serializable where TUser : UserModel, new()
	{
		#region Fields
		
		/// <summary>
		/// The user field is the only difference from ConnectInternalResult; TUser needs a public
		/// parameterless constructor so the parser can create it.
		/// </summary>
		private ConnectState state;
		private ServerDescriptor server;
		private string sessionID;
		private TUser user;
		private Collection<long> friendIDs;
		private NetworkIdentifier nid;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the ConnectResult class.
		/// </summary>
		public ConnectResult() 
		{
		}

		/// <summary>
		/// Initializes a new instance of the ConnectResult class.
		/// </summary>
		public ConnectResult(ConnectState state)
		{
			this.state = state;
		}

		/// <summary>
		/// Initializes a new instance of the ConnectResult class.
		/// </summary>
		public ConnectResult(ServerDescriptor server, string sessionID)
		{
			this.server = server;
			this.sessionID = sessionID;
		}

		/// <summary>
		/// Only state, server and sessionID are taken from cir; friend IDs and nid come from the
		/// arguments, and any values cir holds for them are ignored.
		/// </summary>
		public ConnectResult(ConnectInternalResult cir, TUser user, Collection<long> friendIDs, NetworkIdentifier nid)
		{
			state = cir.State;
			server = cir.Server;
			sessionID = cir.SessionID;
			this.friendIDs = friendIDs;
			this.nid = nid;
			this.user = user;
		}

		#endregion

		#region Overriden Public Methods

		/// <summary>
		/// Serializing
		/// </summary>
		public override void Serialize(Builder builder)
		{
			builder.Write("state", state);
			builder.Write("server", server);
			builder.Write("sessionID", sessionID);
			// The user is written between sessionID and friendIDs; Deserialize reads by key, so
			// the order matters only to keep both methods easy to compare.
			builder.Write("user", user);
			builder.WriteCollectionInt64("friendIDs", friendIDs);
			builder.Write("nid", nid);
		}

		/// <summary>
		/// Deserializing
		/// </summary>
		public override void Deserialize(Parser parser)
		{
			state = parser.Read<ConnectState>("state");
			server = parser.Read<ServerDescriptor>("server");
			sessionID = parser.ReadString("sessionID", false);
			user = parser.Read<TUser>("user");
			friendIDs = parser.ReadCollectionInt64("friendIDs");
			nid = parser.Read<NetworkIdentifier>("nid");
		}

		#endregion

		#region Public Properties

		public ConnectState State
		{
			get { return state; }
			set { state = value; }
		}
		public ServerDescriptor Server
		{
			get { return server; }
			set { server = value; }
		}
		public string SessionID
		{
			get { return sessionID; }
			set { sessionID = value; }
		}

		public TUser User
		{
			get { return user; }
			set { user = value; }
		}
		public Collection<long> FriendIDs
		{
			get { return friendIDs; }
			set { friendIDs = value; }
		}
		public NetworkIdentifier Nid
		{
			get { return nid; }
			set { nid = value; }
		}
		#endregion
	}
	#endregion
}
