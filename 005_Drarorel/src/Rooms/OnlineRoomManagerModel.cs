/*
 * A room manager that talks to the server through IRoomService for each connect, disconnect,
 * reconnect and send. Every operation opens a service in a using block and sets its RoomID header
 * from CurrentRoomID before calling it, so Connect must have stored a room ID first. Connect keeps
 * the required role for Reconnect, stores the returned room, and feeds any messages returned with
 * the connection into the event consumer. Disconnect clears the room state once the server
 * answers.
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
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Rooms
{
	public class OnlineRoomManagerModel<TRoom, TRoomUser> : RoomManagerBase<TRoom, TRoomUser> where TRoom : RoomModelT<TRoomUser>, new()
		where TRoomUser: Drarorel.Multiplayer.Users.User, new()
	{
		#region RoomManager Implementation

		public OnlineRoomManagerModel()
		{
		}

		public override string Name
		{
			get
			{
				return "RoomManagerOnline";
			}
		}

		public override int TimerIntervalMilis
		{
			get
			{
				return 1000;
			}
		}

		public override void OnTimer()
		{
		}

		public override void OnRoomIdChanged()
		{
		}

		public override void Connect(Identifier roomID, ServerDescriptor server, CustomTable properties, RoomUserRole requiredRole, CompletionHandler<TRoom> handler)
		{
			this.CurrentRoomID = roomID;
			// requiredRole is stored so that Reconnect can send the same role later.
			this.requiredRole = requiredRole;

			using (IRoomService roomService = ServiceProvider.Get<Drarorel.Multiplayer.Rooms.Services.IRoomService>(null))
			{
				roomService.Headers.RoomID = this.CurrentRoomID;

				roomService.Connect<TRoom>(properties, requiredRole, delegate(CompletionArgs<TRoom> args)
				{
					if (args.HasError)
					{
						if (handler != null)
						{
							handler(args);
						}
					}
					else
					{
						// currentRoom is set before the handler runs, so the handler already sees
						// the new room. On error, currentRoom keeps its previous value.
						this.currentRoom = args.Result;

						if (handler != null)
						{
							handler(args);
						}

						// Process messages received in the Connect method
						if (CollectionUtil.IsNotNullOrEmpty(args.Result.Messages))
						{
							// Messages are passed in list order, each with its CreateTime, after
							// the caller's handler has returned.
							for (int mi = 0; mi < args.Result.Messages.Count; mi++)
							{
								this.eventDataConsumer.IncomingEvent(args.Result.Messages[mi].CreateTime, args.Result.Messages[mi]);
							}
						}
					}
				});
			}
		}

		public override void Disconnect(CustomTable properties, CompletionHandler<NullObject> handler)
		{
			using (IRoomService roomService = ServiceProvider.Get<Drarorel.Multiplayer.Rooms.Services.IRoomService>(null))
			{
				roomService.Headers.RoomID = this.CurrentRoomID;

				roomService.Disconnect(properties, delegate(CompletionArgs<NullObject> args)
				{
					try
					{
						if (handler != null)
						{
							handler(args);
						}
					}
					finally
					{
						// Reset the current room
						this.currentRoom = null;
						// This reset sits in finally so it happens even when the handler throws.
						this.CurrentRoomID = Identifier.Undefined;
					}
				});
			}
		}

		public override void Reconnect()
		{
			using (IRoomService roomService = ServiceProvider.Get<Drarorel.Multiplayer.Rooms.Services.IRoomService>(null))
			{
				roomService.Headers.RoomID = this.CurrentRoomID;

				// Reconnect sends lastMessageID 0 with the stored role and only logs the outcome.
				// The returned room is not stored, and no handler is notified.
				roomService.Connect<TRoom>(new CustomTable { { "lastMessageID", 0 } }, this.requiredRole, delegate(CompletionArgs<TRoom> args)
				{
					if (args.HasError)
					{
						Logger.WriteError("Room.ReConnect", "" + args.Error);
					}
					else
					{
						Logger.WriteTrace("Room.ReConnect", "User reconnected to room " + this.currentRoom);
					}
				});
			}
		}

		public override void Send(RoomMessage message, Collection<UserProductChange> changes, CompletionHandler<NullObject> handler)
		{
			using (IRoomService roomService = ServiceProvider.Get<Drarorel.Multiplayer.Rooms.Services.IRoomService>(null))
			{
				roomService.Headers.RoomID = this.CurrentRoomID;

				// Send only forwards the service result to the handler and keeps no state of its
				// own.
				roomService.Send(message, changes, delegate(CompletionArgs<NullObject> args)
				{
					if (handler != null)
					{
						handler(args);
					}
				});
			}
		}

		public override void OnUnregisteredEvent(DateTime dateTime, ISerializable unknown, short type)
		{
		}
		#endregion
	}
}
