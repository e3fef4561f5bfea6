/*
 * Threading choices: thread pool, worker, or ordered worker.
 */
namespace Drarorel.Threading.Configuration
{
    public enum ThreadModel : byte
    {
        ThreadPool,
        Worker,
        OrderedWorker
    }
}
