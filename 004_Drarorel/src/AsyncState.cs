/*
 * A poolable per-operation state object that packs request, response, result and I/O progress bits
 * into one byte of flags. It also carries an optional, lazily created, case-insensitive
 * name-to-value table. Reset clears the flags and the table contents for reuse, while Free
 * releases the table and the references.
 */
using System;
using System.Threading;
using Drarorel.Collections;
using Drarorel.Runtime;

namespace Drarorel
{
	public class AsyncState : Poolable
	{
		#region Vars

		private StateFlags state;
		private IAsyncResult asyncResult;
		private WaitHandle waitHandle;
		private SyncTable<string, object> items;

		#endregion

		#region Constructors

		public AsyncState()
		{
			// The parameterless form marks both request and response as asynchronous, while the
			// WaitHandle form marks only the response.
			this.state = StateFlags.AsyncRequest | StateFlags.AsyncResponse;
		}
		public AsyncState( WaitHandle handle )
		{
			this.state = StateFlags.AsyncResponse;
			waitHandle = handle;
		}
		public AsyncState( bool asyncRequest )
		{
			this.state = ( asyncRequest ? StateFlags.AsyncRequest | StateFlags.AsyncResponse : StateFlags.AsyncResponse );
		}

		#endregion

		#region Properties

		protected StateFlags State {
			get { return state; }
			set { state = value; }
		}
		/// <summary>
		/// Each bool property of this kind sets or clears its single bit and leaves the other flags
		/// intact.
		/// </summary>
		internal bool StateAsyncRequest {
			get { return (state & StateFlags.AsyncRequest) == StateFlags.AsyncRequest; }
			set { if( value ) this.state |= StateFlags.AsyncRequest;else this.state &= ~StateFlags.AsyncRequest; }
		}
		internal bool StateAsyncResponse {
			get { return (state & StateFlags.AsyncResponse) == StateFlags.AsyncResponse; }
			set { if( value ) this.state |= StateFlags.AsyncResponse;else this.state &= ~StateFlags.AsyncResponse; }
		}
		internal bool StateAsyncResult {
			get { return (state & StateFlags.AsyncResult) == StateFlags.AsyncResult; }
			set { if( value ) this.state |= StateFlags.AsyncResult;else this.state &= ~StateFlags.AsyncResult; }
		}
		public IAsyncResult AsyncResult {
			get { return this.asyncResult; }
			// Assigning a result sets the AsyncResult flag. Assigning null clears the reference
			// but leaves the flag set.
			set { if( (this.asyncResult = value) != null ) StateAsyncResult = true; }
		}
		public WaitHandle WaitHandle {
			get { return waitHandle; }
		}

		internal StateFlags Flags {
			get { return this.state; }
		}
		internal bool AsyncRead {
			get { return (state & StateFlags.AsyncRead) == StateFlags.AsyncRead; }
			set { if( value ) this.state |= StateFlags.AsyncRead;else this.state &= ~StateFlags.AsyncRead; }
		}
		internal bool Read {
			get { return (state & StateFlags.Read) == StateFlags.Read; }
			set { if( value ) this.state |= StateFlags.Read;else this.state &= ~StateFlags.Read; }
		}
		internal bool Writed {
			get { return (state & StateFlags.Writed) == StateFlags.Writed; }
			set { if( value ) this.state |= StateFlags.Writed;else this.state &= ~StateFlags.Writed; }
		}
		protected internal bool Flushed {
			get { return (state & StateFlags.Flushed) == StateFlags.Flushed; }
			set { if( value ) this.state |= StateFlags.Flushed;else this.state &= ~StateFlags.Flushed; }
		}
		public bool Disposed {
			get { return (state & StateFlags.Disposed) == StateFlags.Disposed; }
			protected set { if( value ) this.state |= StateFlags.Disposed; else this.state &= ~StateFlags.Disposed; }
		}

		#endregion

		#region Reset/Free/State

		public override void Reset()
		{
			// Unlike Free, Reset keeps the table instance and only empties it. Disposed is cleared
			// too, since all flags go to None.
			this.state = StateFlags.None;
			this.asyncResult = null;
			this.waitHandle = null;

			if( this.items != null )
				this.items.Clear();
		}
		public override void Free()
		{
			// Base cleanup runs first, then the references and the table are released, so the next
			// Add creates a new table.
			base.Free();

			this.asyncResult = null;
			this.waitHandle = null;
			if( this.items != null ) {
				this.items.Clear();
				this.items = null;
			}
		}

		/// <summary>
		/// Each flag is one bit of a byte, so all eight can combine; for example, AsyncRequest |
		/// AsyncResponse is 3.
		/// </summary>
		[Flags]
		public enum StateFlags : byte
		{
			None = 0,
			AsyncRequest = 1,
			AsyncResponse = 2,
			AsyncResult = 4,
			AsyncRead = 8,
			Read = 16,
			Writed = 32,
			Flushed = 64,
			Disposed = 128
		}

		#endregion

		#region Items (hashtable)

		public bool Contains( string name )
		{
			return this.items != null && this.items.ContainsKey( name );
		}
		public void Add( string name, object value )
		{
			if( this.items == null )
				this.items = new SyncTable<string, object>( StringComparer.OrdinalIgnoreCase );
			this.items.Add( name, value );
		}
		public TValue Get<TValue>( string name )
		{
			if( this.items == null )
				return default(TValue);
			object item = this.items.GetValue( name );

			// A missing name or a stored null yields default(TValue). A stored value of another
			// type makes the cast throw InvalidCastException.
			return item == null ? default(TValue) : (TValue) item;
		}
		public void Remove( string name )
		{
			if( this.items != null )
				this.items.Remove( name );
		}
		public void Clear()
		{
			if( this.items != null )
				this.items.Clear();
		}

		#endregion

		#region To string

		public override string ToString()
		{
			// Flags print by name, for example "STATE: AsyncRequest, AsyncResponse".
			return "STATE: " + state;
		}

		#endregion
	}
}
