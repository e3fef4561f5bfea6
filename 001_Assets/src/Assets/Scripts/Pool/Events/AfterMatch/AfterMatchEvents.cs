
/*
 * Two field-less events, one public and one internal, each serving as a bare signal.
 */
namespace Assets.Scripts.Pool.Events.AfterMatch
{
    public class AfterMatchResultAnimationFinishedEvent : AbstractEvent
    {
        public AfterMatchResultAnimationFinishedEvent()
        {
        }
    }

    class AfterMatchCueRepairedEvent : AbstractEvent
    {
        public AfterMatchCueRepairedEvent()
        {
        }
    }
}
