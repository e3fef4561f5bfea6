/*
 * Event holding one isPaused flag, copied from its constructor argument.
 */
namespace Assets.Scripts.Pool.Events {
    public class ApplicationPauseStateChangedEvent : AbstractEvent {
        public bool isPaused;
        public ApplicationPauseStateChangedEvent(bool isPaused) {
            this.isPaused = isPaused;
        }
    }
}
