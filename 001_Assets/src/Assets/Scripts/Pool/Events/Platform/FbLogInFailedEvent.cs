/*
 * Event carrying the Reason value for a failed login attempt.
 */
namespace Assets.Scripts.Pool.Events.Platform
{
    public class FbLogInFailedEvent :  AbstractEvent
    {
        public Reason reason;

        public FbLogInFailedEvent(Reason r)
        {
            reason = r;
        }
    }
}
