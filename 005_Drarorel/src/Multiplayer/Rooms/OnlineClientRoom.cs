/*
 * A client-side room for server-connected play, built on ClientRoomModel<UserModel>. Each override
 * here passes its arguments straight to the base implementation and returns the base result, so
 * connecting, sending, queuing, saving, role changes, loading and disconnecting all behave exactly
 * as the base class defines them.
 */
using System;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime;
using Drarorel.Serialization;
using Drarorel.Rooms;

namespace Drarorel.Multiplayer.Rooms
{
	/// <summary>
	/// An implementation of a specific client side multiplayer room.
	/// Operates in connected to server mode.
	/// </summary>
	class OnlineClientRoom : ClientRoomModel<UserModel>
	{
		public OnlineClientRoom()
			: base()
		{
		}
		
		protected override void OnUserRemoved(RoomUser<UserModel> ru)
		{
			base.OnUserRemoved(ru);
		}
		
		public override Error Send(RoomUser<UserModel> user, RoomMessage message)
		{
			return base.Send(user, message);
		}
		
		/// <summary>
		/// Default values for optional parameters are bound at compile time from the declaration
		/// the caller sees, so calls made through this type get Persistent flags and a null
		/// recipient list when those arguments are omitted.
		/// </summary>
		protected override int Enqueue(long from, short type, ISerializable data, RoomMessageFlags flags = RoomMessageFlags.Persistent, Collection<long> to = null)
		{
			return base.Enqueue(from, type, data, flags, to);
		}
		
		public override string ToString()
		{
			return base.ToString();
		}
		
		public override void OnLoad()
		{
			base.OnLoad();
		}
		
		protected override void OnUnload()
		{
			base.OnUnload();
		}
		
		public override Error Connect(RoomUser<UserModel> ru, CustomTable properties, RoomUserRole requiredRole)
		{
			return base.Connect(ru, properties, requiredRole);
		}
		
		/// <summary>
		/// The base call must assign url before returning because it is an out parameter.
		/// </summary>
		public override Error Save(RoomUser<UserModel> ru, string matchID, CustomTable props, out string url)
		{
			return base.Save(ru, matchID, props, out url);
		}
		
		public override Error ChangeRole(RoomUser<UserModel> ru, Collection<long> userIDs, RoomUserRole role)
		{
			return base.ChangeRole(ru, userIDs, role);
		}
		
		public override Error Disconnect(RoomUser<UserModel> ru, RoomLeaveMode leaveMode, TimeSpan expiredAfterTime, CustomTable props)
		{
			return base.Disconnect(ru, leaveMode, expiredAfterTime, props);
		}
		
		protected override int Enqueue(RoomMessage message)
		{
			return base.Enqueue(message);
		}
		
		public override void Enqueue(long userID, RoomMessage message)
		{
			base.Enqueue(userID, message);
		}
		
	}
}
