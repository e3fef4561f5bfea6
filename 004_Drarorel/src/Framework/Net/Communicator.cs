using Drarorel.Diagnostics;
using Drarorel.IO;
using Drarorel.Net;
using Drarorel.Net.Protocol;
using Drarorel.Threading;
using Drarorel.Runtime.Locator;
using Drarorel.Threading.Dispatchers;

namespace Drarorel.Framework.Net
{
	public abstract class Communicator
	{
		protected Communicator()
		{
		}

		/// <summary>
		/// Identifies which communicator changed state, so one handler can serve several.
		/// </summary>
		public delegate void ConnectionStateChangedDlg(long communicatorID, ConnectionState oldState, ConnectionState newState);
	}
}
