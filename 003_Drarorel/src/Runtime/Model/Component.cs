/*
 * Abstract per-type registration that Locator stores and calls to hand out, take back, discard and
 * describe instances.
 */
namespace Drarorel.Runtime.Model
{
	using System;
	using Drarorel.Collections;

	public abstract class Component
	{
		#region Constructors
		protected Component()
		{
		}
		#endregion

		public abstract Object GetInstance();
		public abstract void Release(Object instance);
		public abstract void Remove(Object instance);
		public abstract CustomTable GetState();
	}
}
