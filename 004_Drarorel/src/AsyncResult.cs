/*
 * A minimal IAsyncResult that pairs with an AsyncState. The constructor links the state back to
 * this result, which also sets the state's AsyncResult flag.
 */
using System;
using System.Threading;

namespace Drarorel
{
	public class AsyncResult : IAsyncResult
	{
		#region Vars

		protected internal AsyncState state;
		protected bool completedSynchronously;
		protected bool isCompleted;

		#endregion

		#region Constructor

		public AsyncResult( AsyncState state, bool completedSynchronously = false, bool isCompleted = false )
		{
			this.completedSynchronously	= completedSynchronously;
			this.isCompleted			= isCompleted;
			this.state					= state;

			if( this.state != null )
				this.state.AsyncResult = this;
		}

		#endregion

		#region IAsyncResult

		/// <summary>
		/// Only null may be assigned, which detaches the state; any other value throws.
		/// </summary>
		public object AsyncState { get { return state; } set { if( value != null ) throw new ArgumentException( "AsyncState can be set only to null!", "state" ); state = null; } }
		/// <summary>
		/// There is never a wait handle here; an AsyncState built with a WaitHandle keeps its own.
		/// </summary>
		public WaitHandle AsyncWaitHandle { get { return null; } }
		public bool CompletedSynchronously { get { return completedSynchronously; } }
		public bool IsCompleted { get { return isCompleted; } }

		#endregion

		#region Destructor

		~AsyncResult()
		{
			state = null;
		}

		#endregion
	}
}
