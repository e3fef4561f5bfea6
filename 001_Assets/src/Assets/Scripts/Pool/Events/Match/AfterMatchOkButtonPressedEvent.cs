/*
 * Field-less event whose arrival alone carries its meaning.
 */
namespace Assets.Scripts.Pool.Events.Match
{
    public class AfterMatchOkButtonPressedEvent : AbstractEvent
    {
        public AfterMatchOkButtonPressedEvent()
        {
        }
    }
}
