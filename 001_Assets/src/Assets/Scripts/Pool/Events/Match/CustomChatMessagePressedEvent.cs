/*
 * Plain class with no event base that holds a message string.
 */
namespace Assets.Scripts.Pool.Events.Match
{
	class CustomChatMessagePressedEvent
	{
		public string	Message;
		public CustomChatMessagePressedEvent(string message)
		{
			Message = message;
		}
	}
}
