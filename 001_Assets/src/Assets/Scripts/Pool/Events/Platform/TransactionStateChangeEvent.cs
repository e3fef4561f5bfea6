/*
 * Event reporting a transaction's new state, which is one of None, Started, Successful or Failed.
 */
namespace Assets.Scripts.Pool.Events.Platform
{
    public class TransactionStateChangeEvent : AbstractEvent
    {
        public enum State
        {
            None, Started, Successful, Failed
        }

        public State state;

        public TransactionStateChangeEvent(State state)
        {
            this.state = state;
        }
    }
}
