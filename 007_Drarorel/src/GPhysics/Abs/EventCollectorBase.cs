using System.Collections.Generic;

namespace GPhysics.Abs.Events
{
	/// <summary>
	/// The events of one step, in the order they happened.
	/// </summary>
	public abstract class EventCollectorBase<T> : List<T> where T : IEvent
	{
		public abstract EventCollectorBase<T> Clone();
	}
}
