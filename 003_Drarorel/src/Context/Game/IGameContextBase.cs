/*
 * Lets callers register a typed event handler under a short type ID and add asynchronous tasks to
 * the game context.
 */
using System;
using System.Runtime.CompilerServices;
using Drarorel.Principal;
using Drarorel.Collections;
using Drarorel.Runtime.Tasks;

namespace Drarorel.Context.Game
{
    public interface IGameContextBase
    {
        void RegisterEvent<T>(short typeID, Action<DateTime, T> performHandler = null) where T : class, IEventData, new();

        void AddTask(IAsyncTask task);
    }
}
