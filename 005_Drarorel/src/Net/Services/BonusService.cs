using Drarorel.Collections;
using Drarorel.Multiplayer.Bonus;
using Drarorel.Multiplayer.Bonus.Results;
using Drarorel.Multiplayer.Bonus.Services;
using Drarorel.Runtime.Services;

namespace Drarorel.Net.Services
{
    /// <summary>
    /// self-service. Service 3.3.0. bonus action with bonus system, daily bonus and etc.
    /// </summary>
    public class BonusService : ServiceBase, IBonusService
    {
        /// <summary>
        /// Constructor BonusService.
        /// </summary>
        public BonusService()
        {
        }

        /// <summary>
        /// Perform bonus action
        /// </summary>
        /// <param name="actionID">Action ID</param>
        /// <param name="props">Action properties</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        /// <returns>Null value if completion handler used and asynchrony enabled</returns>
        public T Perform<T>(string actionID, CustomTable props, CompletionHandler<T> completionHandler = null)
            where T : BonusPerform, new()
        {
            // The result type T is only a requested shape; it must derive from BonusPerform and
            // have a parameterless constructor so it can be created.
            return Invoke<T>("Bonus.Perform", completionHandler, actionID, props);
        }
    }
}
