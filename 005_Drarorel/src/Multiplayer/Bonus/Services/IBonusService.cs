using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Multiplayer.Bonus.Results;
using System;

namespace Drarorel.Multiplayer.Bonus.Services
{
    /// <summary>
    /// Bonus service interface.
    /// </summary>
    public interface IBonusService : IService, IPoolable, IDisposable
    {
        /// <summary>
        /// <para>Performs an action and returns a result.</para>
        /// </summary>
        /// <typeparam name="T">Bonus result.</typeparam>
        /// <param name="actionID">Action identifier.</param>
        /// <param name="props">Additional parameters.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>Perform result.</returns>
        T Perform<T>(string actionID, CustomTable props, CompletionHandler<T> completionHandler = null) where T : BonusPerform, new();
    }

}
