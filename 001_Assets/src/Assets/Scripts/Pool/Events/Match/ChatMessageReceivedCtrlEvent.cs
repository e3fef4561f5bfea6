/*
 * Room server event that carries chat message data, so it inherits the room id check for stale
 * messages.
 */
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms.Messages;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
	class ChatMessageReceivedCtrlEvent : AbstractRoomServerEvent
	{
		public ChatMessageData Data;

		public ChatMessageReceivedCtrlEvent(Identifier roomId, DateTime time, ChatMessageData data)
			: base(roomId, time)
		{
			this.Data = data;
		}
	}
}
