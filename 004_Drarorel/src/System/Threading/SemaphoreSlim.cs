/*
 * Exposes a SemaphoreSlim class in System.Threading as a thin wrapper over
 * System.Threading.Semaphore. Each constructor and method forwards to the wrapped semaphore, and
 * the named and security overloads create or open a named system semaphore.
 */
using System.Security.AccessControl;

namespace System.Threading {
	public class SemaphoreSlim {
		private Semaphore semaphore;
		/// <summary>
		/// A plain stored value: Wait and Release never change it, so it is whatever a caller last
		/// assigned.
		/// </summary>
		private int currentCount;

		public SemaphoreSlim(int initialCount, int maximumCount) {
			semaphore = new Semaphore(initialCount, maximumCount);
		}
		
		public SemaphoreSlim(int initialCount, int maximumCount, string name) {
			semaphore = new Semaphore(initialCount, maximumCount, name);
		}
		
		public SemaphoreSlim(int initialCount, int maximumCount, string name, out bool createdNew) {
			semaphore = new Semaphore(initialCount, maximumCount, name, out createdNew);
		}
		
		public SemaphoreSlim(int initialCount, int maximumCount, string name, out bool createdNew, SemaphoreSecurity semaphoreSecurity) {
			semaphore = new Semaphore(initialCount, maximumCount, name, out createdNew, semaphoreSecurity);
		}
		
		public int CurrentCount
		{
			get { return currentCount; }
			set { currentCount = value; }
		}
		
		public int Release()
		{
			// Returns the semaphore's count from before the release.
			return semaphore.Release();
		}
		
		public int Release(int releaseCount)
		{
			return semaphore.Release(releaseCount);
		}
		
		public void Dispose()
		{
			// Closes the wrapped semaphore's handle; the instance cannot be used afterwards.
			semaphore.Close();
		}
		
		public void Wait()
		{
			// Blocks with no timeout until the semaphore can be entered.
			semaphore.WaitOne();
		}
	}
}
