/*
 * A room manager for offline play that fulfils the RoomManagerBase contract with no server
 * traffic. Connect only records the room ID, and every other operation, including the one-second
 * timer callback, does nothing.
 */
using System;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Rooms.Services;
using Drarorel.Multiplayer.Users;
using Drarorel.Principal;
using Drarorel.Rooms;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Rooms
{
	public class OfflineRoomManagerModel<TRoom, TRoomUser> : RoomManagerBase<TRoom, TRoomUser>
		where TRoom : RoomModelT<TRoomUser>, new()
		where TRoomUser: Drarorel.Multiplayer.Users.User, new()
	{
		#region RoomManager Implementation

		public OfflineRoomManagerModel()
		{
		}

		public override string Name
		{
			get
			{
				return "RoomManagerOffline";
			}
		}

		public override int TimerIntervalMilis
		{
			get
			{
				// The timer fires every 1000 ms, but OnTimer has an empty body.
				return 1000;
			}
		}

		public override void OnTimer()
		{
		}

		public override void OnRoomIdChanged()
		{
			// Default implementation does nothing
		}

		public override void Connect(Identifier roomID, ServerDescriptor server, CustomTable properties, RoomUserRole requiredRole, CompletionHandler<TRoom> handler)
		{
			// The handler is never invoked here, so a caller waiting on the Connect callback
			// receives none. Disconnect, Send and Reconnect leave CurrentRoomID unchanged.
			CurrentRoomID = roomID;
		}

		public override void Disconnect(CustomTable properties, CompletionHandler<NullObject> handler)
		{
		}

		public override void Reconnect()
		{
		}

		public override void Send(RoomMessage message, Collection<UserProductChange> changes, CompletionHandler<NullObject> handler)
		{
		}

		public override void OnUnregisteredEvent(DateTime dateTime, ISerializable unknown, short type)
		{
		}
		#endregion
	}
}
