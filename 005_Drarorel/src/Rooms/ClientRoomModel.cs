/*
 * A client room model over RoomModelT for a User type. Its load and unload do nothing, and its
 * only real work is queuing messages.
 */
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Principal;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Rooms;

namespace Drarorel.Rooms
{
    public class ClientRoomModel<TUser> : RoomModelT<TUser>
        where TUser : Multiplayer.Users.User, new()
    {
        public ClientRoomModel()
        {

        }

        public override void OnLoad()
        {

        }

        protected override void OnUnload()
        {

        }

        /// <summary>
        /// Adds the message to the room's message queue and returns the queue length.
        /// </summary>
        protected override int Enqueue(RoomMessage message)
        {
            // Locking the messages collection keeps concurrent enqueues from interleaving Add and
            // Count, so the returned length is the one right after this add.
            lock (this.messages)
            {
                this.messages.Add(message);
                return this.messages.Count;
            }
        }

    }

}
