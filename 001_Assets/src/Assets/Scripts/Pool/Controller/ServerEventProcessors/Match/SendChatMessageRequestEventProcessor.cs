/*
 * Handles a local quick-chat request. It logs a social analytics action with the message ID and
 * data, then fires ChatMessageEvent with the flag true before sending the message to the room, so
 * local listeners get it without waiting for the server.
 */
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Room;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    class SendChatMessageRequestEventProcessor : SingleEventProcessor<SendChatMessageRequestCtrlEvent>
    {
        public SendChatMessageRequestEventProcessor()
        {
        }

        public override void ProcessEvent(SendChatMessageRequestCtrlEvent e)
        {
            PoolAnalytics.LogGameAction("send", "social", "messaging", "quickchat", e.Message.ID, 0L, e.Message.Data, null, null, 0);

            Pool.Observer.FireEvent(new ChatMessageEvent(e.Message, true));

            Pool.Service.Platform.Context.RoomManager.SendChatMessage(e.Message);
        }
    }
}
