/*
 * A retriable task with a due time. IsScheduled reports when it may run, and Perform runs
 * OnPerform and counts attempts. The subclass calls Resolve with the next due time to be queued
 * again on the game context, up to MaxExecutions runs.
 */
using Drarorel.Framework.Threading;
using Drarorel.Runtime.Services;
using System;
using Drarorel.Context;
using Drarorel.Serialization;
using Drarorel.Modules.Customer;
using Drarorel.Diagnostics;

namespace Drarorel.Runtime.Tasks
{
	public abstract class AsyncServiceTask : IAsyncTask
	{
		protected DateTime lastExecutionTime;
		protected DateTime nextExecutionTime;
		protected int executionsCount;
		protected bool success;
		
		protected AsyncServiceTask(DateTime nextExecutionTime)
		{
			// MinValue or MaxValue as the due time means run as soon as possible.
			this.nextExecutionTime = (DateTime.MinValue.Equals(nextExecutionTime) || DateTime.MaxValue.Equals(nextExecutionTime)) ?
				DateTime.UtcNow :
				nextExecutionTime;
		}
		
		public bool IsScheduled()
		{
			// Requires the due time to have passed and more than 5 seconds since the last run.
			// lastExecutionTime starts at DateTime.MinValue, so the first check depends only on
			// the due time.
			return (DateTime.UtcNow > this.nextExecutionTime) && (DateTime.UtcNow - this.lastExecutionTime).TotalSeconds > 5;
		}
		
		public int ExecutionsCount
		{
			get { return this.executionsCount; }
		}

		protected virtual int MaxExecutions
		{
			get { return 3; }
		}
		
		protected abstract void OnPerform();
		
		public void Perform()
		{
			try
			{
				this.lastExecutionTime = DateTime.UtcNow;
				this.executionsCount++;
				
				this.OnPerform();
			}
			catch (Exception ex)
			{
				Logger.WriteError(ex, "AsyncServiceTask.Perform");
				// A failure resolves with MinValue, which stamps the time but does not queue the
				// task again.
				this.Resolve(DateTime.MinValue);
			}
		}
		
		protected void Resolve(DateTime nextExecutionTime)
		{
			this.lastExecutionTime = DateTime.UtcNow;
			
			if (!DateTime.MinValue.Equals(nextExecutionTime))
			{
				//run again
				if (this.MaxExecutions < 0 || this.executionsCount < this.MaxExecutions)
				{
					this.nextExecutionTime = nextExecutionTime;
					ContextContainer.GameContext.AddTask(this);
				}
			}
		}
	}
}
