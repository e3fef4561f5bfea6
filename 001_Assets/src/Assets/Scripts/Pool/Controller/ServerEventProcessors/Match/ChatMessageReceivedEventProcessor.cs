/*
 * Turns a room chat event into a ChatMessageEvent for observers, passing false as the second
 * argument. Custom text is shown only when a match exists and the owner is friends with its
 * opponent. Otherwise the message is looked up by ID in the owner's inventory. Nothing fires if
 * either path yields no message.
 */
using Assets.Scripts.Pool.Events.Match;
using Drarorel.Multiplayer.Content;
using Assets.Scripts.Pool.Utils;
using Assets.Scripts.Pool.Model;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    class ChatMessageReceivedEventProcessor : AbstractRoomEventProcessor<ChatMessageReceivedCtrlEvent>
    {
        public ChatMessageReceivedEventProcessor()
        {
        }

        protected override void ProcessRoomEvent(ChatMessageReceivedCtrlEvent e)
        {
            ChatMessage chatMessage = null;
            if (e.Data.CustomText != null)
            {
                // The Match null check comes first, so the opponent lookup runs only inside a
                // match; custom text from a non-friend leaves chatMessage null.
                bool hasFriendOrInvitedStatus = Pool.Model.Match != null && Pool.Model.Owner.IsFriendWith(Pool.Model.Match.GetOpponent().UserID);
                if(hasFriendOrInvitedStatus)
                {
                    chatMessage = new ChatMessage(e.Data.CustomText);
                }
            }
            else
            {
                chatMessage = Pool.Model.Inv.GetMessageById(e.Data.MessageID);
            }

            if (chatMessage != null)
            {
                Pool.Observer.FireEvent(new ChatMessageEvent(chatMessage, false));
            }
        }
    }
}
