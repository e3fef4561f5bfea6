/*
 * Contract for the game context: a setup, guest and user identifiers and a session id. It can
 * connect, optionally with a connection setup and a completion callback, and it can disconnect and
 * reset.
 */
using System;
using Drarorel.Data.Persisted;
using Drarorel.Net;

namespace Drarorel.Context.Game
{
    public interface IGameContext : IGameContextBase, IApplicationAwareContext
    {
        GameContextSetup Setup { get; }

        long GuestID { get; }

        long UserIndex { get; }

        string SessionID { get; }

        void Connect(Action onFinished = null);

        void Connect(IConnectionSetup setup, Action onFinished = null);

        void Disconnect();

        void Reset();
    }
}
