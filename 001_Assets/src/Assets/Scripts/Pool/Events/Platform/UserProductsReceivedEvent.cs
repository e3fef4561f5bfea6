/*
 * Payload-free event signalling that the user's products were received.
 */
namespace Assets.Scripts.Pool.Events.Platform
{
    public class UserProductsReceivedEvent : AbstractEvent
    {
        public UserProductsReceivedEvent()
        {
        }
    }
}
