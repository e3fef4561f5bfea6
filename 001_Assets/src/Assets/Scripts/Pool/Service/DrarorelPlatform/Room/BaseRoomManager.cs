using Drarorel;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Users;
using Drarorel.Rooms;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform.Room {
    /// <summary>
    /// Sends room messages: while a send is in flight, temporary (unreliable) messages are dropped
    /// rather than queued; reliable ones still go.
    /// </summary>
    public class BaseRoomManager : OnlineRoomManagerModel<PlatformRoomClient, PoolGameUser>, IPlatformRoomEventConsumer {
        int sendingInProgressCount;

        protected void Send(RoomMessage message, CompletionHandler<NullObject> handler) {
            // Only messages flagged SendOutOfOrder (the reliable ones) go out while another send is
            // pending; a dropped message never invokes its handler.
            if(!message.Flags.HasFlag(RoomMessageFlags.SendOutOfOrder) && this.sendingInProgressCount != 0 ) {
                Logger.WriteDebug("BaseRoomManager.Send", "Temporary message discarted.");
                return;
            }

            this.sendingInProgressCount++;
            // The counter is decremented in the completion callback, so a send that never
            // completes blocks ordered messages for good.
            base.Send(message, null, (args) => {
                this.OnMessageSent(args, message, handler);
            });
        }

        void OnMessageSent(CompletionArgs<NullObject> result, RoomMessage message, CompletionHandler<NullObject> handler) {
            this.sendingInProgressCount--;
            if (result.HasError && this.IsErrorRelevant(message, result)) {
                Logger.WriteError("BaseRoomManager.OnMessageSent", $"Failed due error: {result.Error}");
            }

            if (handler != null) {
                handler(result);
            }
        }

        /// <summary>
        /// Override to suppress logging of expected failures; the handler still receives the error
        /// either way.
        /// </summary>
        protected virtual bool IsErrorRelevant(RoomMessage message, CompletionArgs<NullObject> result) {
            return true;
        }
    }
}
