/*
 * Abstract communicator base that declares the delegate used to report a communicator's connection
 * state change, keyed by the communicator's ID.
 */
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Threading;

namespace Drarorel.Framework.Net
{
	public abstract class Communicator
	{
		protected Communicator()
		{
		}

		public delegate void ConnectionStateChangedDlg(long communicatorID, ConnectionState oldState, ConnectionState newState);
	}
}
