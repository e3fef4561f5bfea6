/*
 * Task that reports whether it is scheduled and can be performed.
 */
namespace Drarorel.Runtime.Tasks
{
    public interface IAsyncTask
    {
        bool IsScheduled();
        void Perform();
    }
}
