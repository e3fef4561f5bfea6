/*
 * Event carrying a tutorial message string to show to the player.
 */
namespace Assets.Scripts.Pool.Events.Tutorial
{
    public class TutorialShowMessageEvent : AbstractEvent
    {
        public string Message;

        public TutorialShowMessageEvent(string message)
        {
            Message = message;
        }
    }
}
