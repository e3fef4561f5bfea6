/*
 * Event that carries a MatchInput value, set once through the constructor.
 */
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;

namespace Assets.Scripts.Pool.Events.Match
{
    public class MatchInputChangedEvent : AbstractEvent
    {
        public MatchInput Input;

        public MatchInputChangedEvent(MatchInput input)
        {
            this.Input = input;
        }
    }
}
