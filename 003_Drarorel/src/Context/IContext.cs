/*
 * A named context with a timer interval in milliseconds and a tick callback.
 */
namespace Drarorel.Context
{
    public interface IContext
    {
        string Name { get; }

        int TimerIntervalMilis { get; }

        void OnTimer();
    }
}
