/*
 * Read-only error details passed to ApplicationMain.OnError, where Logged makes it skip logging
 * and Console makes it also print to the console. The constructor that takes no message leaves
 * Message null.
 */
namespace Drarorel.Runtime.Model
{
	using System;

	public sealed class ErrorArgs
	{
		public readonly Type Owner;
		public readonly String Key;
		public readonly String Message;
		public readonly Boolean Logged;
		public readonly Boolean Console;
		public readonly Exception Exception;

		public ErrorArgs(Type owner, String key, Boolean logged, Boolean console, Exception exception)
		{
			this.Owner = owner;
			this.Key = key;
			this.Logged = logged;
			this.Console = console;
			this.Exception = exception;
		}

		public ErrorArgs(Type owner, String key, String message, Boolean logged, Boolean console, Exception exception)
		{
			this.Owner = owner;
			this.Key = key;
			this.Message = message;
			this.Logged = logged;
			this.Console = console;
			this.Exception = exception;
		}
	}
}
