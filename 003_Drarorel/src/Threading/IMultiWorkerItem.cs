/*
 * Work item exposing a ThreadHandler entry point and a settable Stopped flag.
 */
namespace Drarorel.Threading
{
    public interface IMultiWorkerItem
    {
        void ThreadHandler();
        bool Stopped { get; set; }
    }
}
