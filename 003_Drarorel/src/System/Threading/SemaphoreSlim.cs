/*
 * Provides a SemaphoreSlim-style type in System.Threading that forwards to a
 * System.Threading.Semaphore. The constructors create or open the semaphore, Wait blocks on it,
 * Release returns the previous count and Dispose closes its handle.
 */
using System.Threading;
namespace System.Threading
{
    public class SemaphoreSlim
    {
        private Semaphore semaphore;
        private int currentCount;

        public SemaphoreSlim(int initialCount, int maximumCount)
        {
            semaphore = new Semaphore(initialCount, maximumCount);
        }

        public SemaphoreSlim(int initialCount, int maximumCount, string name)
        {
            semaphore = new Semaphore(initialCount, maximumCount, name);
        }

        /// <summary>
        /// With a name, an existing system-wide semaphore of that name is opened if present;
        /// createdNew reports whether this call created it.
        /// </summary>
        public SemaphoreSlim(int initialCount, int maximumCount, string name, out bool createdNew)
        {
            semaphore = new Semaphore(initialCount, maximumCount, name, out createdNew);
        }

        public SemaphoreSlim(
            int initialCount,
            int maximumCount,
            string name,
            out bool createdNew,
            System.Security.AccessControl.SemaphoreSecurity semaphoreSecurity)
        {
            semaphore = new Semaphore(initialCount, maximumCount, name, out createdNew, semaphoreSecurity);
        }

        /// <summary>
        /// A stored value changed only through this setter; Wait and Release do not touch it.
        /// </summary>
        public int CurrentCount
        {
            get { return currentCount; }
            set { currentCount = value; }
        }

        public int Release()
        {
            return semaphore.Release();
        }

        public int Release(int releaseCount)
        {
            return semaphore.Release(releaseCount);
        }

        public void Dispose()
        {
            semaphore.Close();
        }

        public void Wait()
        {
            semaphore.WaitOne();
        }
    }
}
