/*
 * Immutable bundle describing one error report: source type, key, message, exception, and whether
 * it was already logged or should go to the console; ApplicationMain.OnError consumes it.
 */
namespace Drarorel.Runtime
{
    using System;

    #region ErrorArgs
    public sealed class ErrorArgs
    {
        public readonly Type Owner;
        public readonly string Key;
        public readonly string Message;
        public readonly bool Logged;
        public readonly bool Console;
        public readonly Exception Exception;

        /// <summary>
        /// Leaves Message null, so a console report with no exception prints an empty line.
        /// </summary>
        public ErrorArgs(Type owner, string key, bool logged, bool console, Exception exception)
        {
            Owner = owner;
            Key = key;
            Logged = logged;
            Console = console;
            Exception = exception;
        }

        public ErrorArgs(Type owner, string key, string message, bool logged, bool console, Exception exception)
        {
            Owner = owner;
            Key = key;
            Message = message;
            Logged = logged;
            Console = console;
            Exception = exception;
        }
    }
    #endregion
}
