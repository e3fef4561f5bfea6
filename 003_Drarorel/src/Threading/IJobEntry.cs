using System;
using Drarorel.Collections;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
    /// <summary>
    /// Scheduled job kept in a heap ordered by a long key; Clean clears its state.
    /// </summary>
    interface IJobEntry : IDisposable, IHeapEntry<long>
    {
        /// <summary>
        /// Name of Job
        /// </summary>        
        string Name { get; }

        void Clean();

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        string ToString();

        /// <summary>
        /// Returns a detaild string that represents the current object.
        /// </summary>
        /// <param name="formated"></param>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        string ToString(bool formated);
    }

}
