/*
 * Event that carries a ChatMessage. FromOwner defaults to false unless the caller sets it.
 */
using Drarorel.Multiplayer.Content;

public class ChatMessageEvent : AbstractEvent
{
    public ChatMessage Message;
    public bool FromOwner;

    public ChatMessageEvent(ChatMessage message, bool fromOwner = false)
    {
        Message = message;
        FromOwner = fromOwner;
    }
}
