/*
 * Adds a concurrent queue to the distributor base so that any thread can Enqueue items while the
 * worker loop dequeues them.
 */
using Drarorel.Serialization;
using System.Collections.Concurrent;

namespace Drarorel.Diagnostics.LogDistributor
{
  abstract class LogDistributorT<TLog> : LogDistributorBase where TLog : Serializable
  {
    protected ConcurrentQueue<TLog> queue;

    protected LogDistributorT()
      : base()
    {
      this.queue = new ConcurrentQueue<TLog>();
    }

    internal void Enqueue(TLog item)
    {
      this.queue.Enqueue(item);
    }
  }
}
