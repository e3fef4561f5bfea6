/*
 * Fixed record of how instances of T are made and retired: a creation mode, a keep-alive span, and
 * creator, recycler and destroyer delegates, all set once in the constructor and exposed
 * read-only. Type is always typeof(T), and none of the delegates is checked for null.
 */
namespace Drarorel.Runtime
{
	using System;
	using Drarorel.Runtime.Model;

	public class InstanceContext<T>
	{
		private Type type;
		private CreationMode mode;
		private TimeSpan keapAlive;
		private Func<T> creatorHandler;
		private Action<T> recyclerHandler;
		private Action<T> destroyerHandler;

		public InstanceContext(CreationMode mode, TimeSpan keapAlive, Func<T> creator, Action<T> recycler, Action<T> destroyer)
		{
			this.type = typeof(T);
			this.mode = mode;
			this.keapAlive = keapAlive;
			this.creatorHandler = creator;
			this.recyclerHandler = recycler;
			this.destroyerHandler = destroyer;
		}

		#region Pebskovi
		public Type Type
		{
			get { return this.type; }
		}

		public CreationMode Mode
		{
			get { return this.mode; }
		}

		public TimeSpan KeapAlive
		{
			get { return this.keapAlive; }
		}

		public Func<T> Creator
		{
			get { return this.creatorHandler; }
		}

		public Action<T> Recycler
		{
			get { return this.recyclerHandler; }
		}

		public Action<T> Destroyer
		{
			get { return this.destroyerHandler; }
		}
		#endregion
	}
}
