/*
 * Runs a background loop that passes queued log messages to ClientLogWriter.OnWriteMessage. It
 * polls every 100 ms until the hook is set, then drains the queue and pauses 50 ms before the next
 * pass. It stops on thread abort or interrupt, or when the application is quitting.
 */
using System;
using System.Threading;

namespace Drarorel
{
	namespace Diagnostics.LogDistributor
	{
		using Drarorel.Utilities;
		using Runtime;

		internal class DebugOutputLogDistributor : LogDistributorT<ClientLogMessage>
		{
			public DebugOutputLogDistributor()
			{
				this.initialized = true;
				this.Init();
			}

			public override void ThreadHandler()
			{
				ClientLogMessage item = null;
				while (!this.stopped)
				{
					try
					{
						while (ClientLogWriter.OnWriteMessage == null)
						{
							Thread.Sleep(100);
						}

						try
						{
							while (this.queue.TryDequeue(out item))
							{
								ClientLogWriter.OnWriteMessage(item);
							}
						}
						finally
						{
							Thread.Sleep(50);
						}
					}
					catch (ThreadAbortException)
					{
						this.stopped = true;
					}
					catch (ThreadInterruptedException)
					{
						this.stopped = true;
					}
					catch (Exception e)
					{
						// Other errors are reported together with the last dequeued item, and the
						// loop continues.
						ApplicationManager.Get<ApplicationMain>().SendError(typeof(DebugOutputLogDistributor), (item != null) ? item.ToString() : null,
							"WriteDebugLog", e);
					}
					if (ApplicationFramework.applicationStatus == ApplicationStatus.Quitting)
					{
						this.stopped = true;
					}
				}
			}

			protected override void ApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
			{
				// nothing to do...
			}
			protected override void OnInit()
			{
				// nothing to do...
			}

			protected override void OnClose()
			{
			}
		}
	}
}
