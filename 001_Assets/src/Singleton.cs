/*
 * Gives each type T one shared instance, created on the first read of Instance under a lock, so
 * concurrent first reads still build only one. IsInstanced checks without creating.
 */
namespace Drarorel.ClientSDK.Core
{
    /// <summary>
    /// Lazily provides one T per run for plain (non-MonoBehaviour) managers.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T instance;
        private static readonly object sync = new object();

        public static bool IsInstanced
        {
            get { return instance != null; }
        }

        public static T Instance
        {
            get
            {
                lock (sync)
                {
                    if (instance == null)
                    {
                        // If the constructor throws, instance stays null and the next read tries
                        // again.
                        instance = new T();
                    }
                    return instance;
                }
            }
        }
    }
}
