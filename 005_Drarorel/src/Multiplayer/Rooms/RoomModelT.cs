/*
 * Provides the base for a room that keeps a synchronized table of RoomUser entries keyed by user
 * ID, a message collection, and creation and access times. Subclasses supply the abstract Enqueue
 * that receives each RoomMessage. Send and the protected Enqueue overloads validate or build
 * messages and hand them to it. Membership changes go through UserAdd and UserRemove. Dispose runs
 * OnUnload before clearing the queued messages.
 */
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Users;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Serialization;
using Drarorel.Serialization.Json;
using Drarorel.Utilities;
using System;
using System.Collections.Generic;

namespace Drarorel.Multiplayer.Rooms
{
	[PreserveAttribute, Serializable]
	public abstract class RoomModelT<TUser> : RoomModel where TUser : User, new()
	{
		#region Members

		/// <summary>
		/// Keyed by RoomUser.UserID; the copy constructor hands this same table instance to the new
		/// room, so both rooms see each other's membership changes.
		/// </summary>
		private readonly SyncTable<long, RoomUser<TUser>> users;
		private DateTime accessTime;
		private bool disposed;

		#endregion Members

		#region Methods

		/// <summary>
		/// Receives every message built by Send and the protected overloads; those overloads pass
		/// its int result back to their caller, while Send drops it.
		/// </summary>
		protected abstract int Enqueue(RoomMessage message);

		#endregion Methods

		protected RoomModelT()
		{
			this.accessTime = this.createTime = DateTime.UtcNow;
			this.messages = new Collection<RoomMessage>(10);
			this.users = new SyncTable<long, RoomUser<TUser>>(2);
		}

		/// <summary>
		/// Copies identity, profile and settings from r and shares its users table, but starts an
		/// empty message collection and leaves accessTime at its default value.
		/// </summary>
		protected RoomModelT(RoomModelT<TUser> r)
		{
			this.roomID = r.roomID;
			this.createTime = r.createTime;
			this.key = r.key;
			this.profile = r.profile;
			this.settings = r.settings;
			this.messages = new Collection<RoomMessage>(10);
			this.users = r.users;
		}

		#region Properties

		public DateTime AccessTime
		{
			get { return this.accessTime; }
			internal set { this.accessTime = value; }
		}

		public ReadOnlyCollection<RoomUser<TUser>> Users
		{
			get { return this.users.Values; }
		}

		#endregion Properties

		/// <summary>
		/// Runs once: the disposed flag makes later calls return at once. Errors from OnUnload are
		/// logged, not thrown, so the messages are still cleared and trimmed and the flag is still
		/// set.
		/// </summary>
		public void Dispose()
		{
			if (this.disposed)
				return;
			try
			{
				this.OnUnload();
			}
			catch (Exception error)
			{
				Logger.WriteError(error);
			}
			lock (this.messages)
			{
				if (this.messages != null)
				{
					this.messages.Clear();
					this.messages.TrimExcess();
				}
			}
			this.disposed = true;
		}

		#region Methods

		/// <summary>
		/// Stores ru under its UserID and sets its Status to the given status, Online unless told
		/// otherwise; the same instance is returned.
		/// </summary>
		protected RoomUser<TUser> UserAdd(RoomUser<TUser> ru, RoomUserRole role = RoomUserRole.Player, RoomUserStatus status = RoomUserStatus.Online)
		{
			this.users.Add(ru.UserID, ru);
			ru.Status = status;
			return ru;
		}

		/// <summary>
		/// A present user is marked Offline and not ready, removed from the table, and only then
		/// passed to OnUserRemoved; an absent user changes nothing and null is returned.
		/// </summary>
		protected RoomUser<TUser> UserRemove(long userID)
		{
			RoomUser<TUser> ru;
			if (this.users.TryGetValue(userID, out ru))
			{
				ru.Status = RoomUserStatus.Offline;
				ru.IsReady = false;
				this.users.Remove(userID);
				this.OnUserRemoved(ru);
			}
			return ru;
		}

		public RoomUser<TUser> UserFind(long user)
		{ return this.users.GetValue(user); }

		#region Overrideable

		public virtual void OnLoad()
		{ }

		protected virtual void OnUnload()
		{ }

		protected virtual void OnUserRemoved(RoomUser<TUser> ru)
		{ }

		#endregion Overrideable

		#region Public

		/// <summary>
		/// Null profile or settings become empty CustomTable instances, so later readers need no
		/// null check.
		/// </summary>
		internal void Init(Identifier roomID, string key, CustomTable profile, CustomTable settings)
		{
			this.roomID = roomID;
			this.key = key;
			this.profile = profile ?? new CustomTable();
			this.settings = settings ?? new CustomTable();
		}

		/// <summary>
		/// The base hooks accept every request by returning null, meaning no error; Save also
		/// reports a null url.
		/// </summary>
		public virtual Error Connect(RoomUser<TUser> ru, CustomTable properties, RoomUserRole requiredRole)
		{ return null; }

		public virtual Error Save(RoomUser<TUser> ru, string matchID, CustomTable props, out string url)
		{
			url = null;
			return null;
		}

		public virtual Error ChangeRole(RoomUser<TUser> ru, Collection<long> userIDs, RoomUserRole role)
		{ return null; }

		/// <summary>
		/// When To is non-empty and does not list Identifier.Computer, each listed ID must be found
		/// by UserFind, or a ToUserID error is returned and nothing is queued. Otherwise any From
		/// set by the caller is replaced with the sender's ID before queuing.
		/// </summary>
		public virtual Error Send(RoomUser<TUser> user, RoomMessage message)
		{
			// test
			if ( message.To.IsNotNullOrEmpty() )
				foreach ( var userID in message.To )
					if ( !message.To.Contains( Identifier.Computer ) && this.UserFind( userID ) == null )
						return new Error( RoomErrorType.ToUserID, "User '{0}' isn't in room!" );
			// send
			message.From = user.UserID;
			this.Enqueue( message );
			return null;
		}

		public virtual Error Disconnect(RoomUser<TUser> ru, RoomLeaveMode leaveMode, TimeSpan expiredAfterTime, CustomTable props)
		{ return null; }

		#endregion Public

		#region Protected

		/// <summary>
		/// Both overloads stamp accessTime before building the message; the second passes turnID
		/// where the first passes 0.
		/// </summary>
		protected virtual int Enqueue(long from, short type, ISerializable data, RoomMessageFlags flags = RoomMessageFlags.Persistent, Collection<long> to = null)
		{
			this.accessTime = DateTime.UtcNow;
			return this.Enqueue( new RoomMessage( this.roomID, 0, DateTime.MinValue, Convert.ToInt16( type ), flags, from, to, data, 0 ) );
		}

		protected virtual int Enqueue(long from, short type, short turnID, ISerializable data, RoomMessageFlags flags = RoomMessageFlags.Persistent, Collection<long> to = null)
		{
			this.accessTime = DateTime.UtcNow;
			return this.Enqueue( new RoomMessage( this.roomID, 0, DateTime.MinValue, Convert.ToInt16( type ), flags, from, to, data, turnID ) );
		}

		#endregion Protected

		#region ITransportOut Members

		public virtual void Enqueue(long userID, RoomMessage message)
		{ }

		#endregion ITransportOut Members

		/// <summary>
		/// Writes identity, creation time, key, profile, settings and users as JSON through a
		/// builder from InstanceProvider that is disposed when done.
		/// </summary>
		public override string ToString()
		{
			using (var json = InstanceProvider.Get<JsonBuilder>())
			{
				json.WriteStartObject();
				json.Write( "roomID", this.roomID );
				json.Write( "time", this.createTime );
				json.Write( "key", this.key );
				json.Write( "profile", this.profile );
				json.Write( "settings", this.settings );
				json.Write( "users", this.users );
				json.WriteEndObject();
				return json.ToString();
			}
		}

		#endregion Methods
	}
}
