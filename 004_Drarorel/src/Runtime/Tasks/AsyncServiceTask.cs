/*
 * Base for background tasks that reschedule themselves. Perform stamps the run time, counts the
 * run and calls OnPerform. The subclass then calls Resolve with the next due time, which puts the
 * task back into the game context's task list unless the time is DateTime.MinValue or the run
 * limit is reached. IsScheduled tells the caller when a queued task is due.
 */
using System;
using Drarorel.Context;
using Drarorel.Runtime;
using Drarorel.Serialization;
using Drarorel.Collections;
using Drarorel.Threading;
using Drarorel.Utilities;
using Drarorel.Diagnostics;

namespace Drarorel.Runtime.Tasks {
#region ASYNCSERVICETASK
	public abstract class AsyncServiceTask : Serializable, IAsyncTask {
		protected DateTime	lastExecutionTime;
		protected DateTime	nextExecutionTime;
		protected int		executionsCount;
		protected bool		success;

		protected AsyncServiceTask(DateTime nextExecutionTime) {
			// MinValue or MaxValue is treated as "run now" and replaced with the current UTC time.
			this.nextExecutionTime = (DateTime.MinValue.Equals(nextExecutionTime) || DateTime.MaxValue.Equals(nextExecutionTime)) ? 
				DateTime.UtcNow : 
				nextExecutionTime;
		}

		public bool IsScheduled() {
			// Due only once the next time has passed and more than 5 seconds have gone since the
			// last run, which keeps a task resolved with a near-immediate time from being picked up
			// again at once.
			return DateTime.UtcNow > nextExecutionTime && (DateTime.UtcNow - lastExecutionTime).TotalSeconds > 5;
		}

		public int ExecutionsCount {
			get { return executionsCount; }
		}

		protected virtual int MaxExecutions {
			// Default limit of three runs; a negative value removes the limit.
			get { return 3; }
		}

		public void Perform() {
			try {
				this.lastExecutionTime = DateTime.UtcNow;
				this.executionsCount++;

				OnPerform();
			} catch(Exception exception) {
				Logger.WriteError(exception, "AsyncServiceTask.Perform");
				// An exception escaping OnPerform resolves with MinValue, so the task is dropped
				// rather than retried.
				Resolve(DateTime.MinValue);
			}
		}

		protected abstract void OnPerform();

		protected void Resolve(DateTime nextExecutionTime) {
			this.lastExecutionTime = DateTime.UtcNow;

			// The count is raised before OnPerform, so with a limit of 3 the third run sees 3 < 3
			// as false and is not re-added, and the task runs at most three times.
			if (!DateTime.MinValue.Equals(nextExecutionTime) && (MaxExecutions < 0 || executionsCount < MaxExecutions)) {
				this.nextExecutionTime = nextExecutionTime;
				ContextContainer.GameContext.AddTask(this);
			}
		}

		public override void Serialize(Builder builder) {
			builder.Write("executionsCount", this.executionsCount);
			builder.Write("lastExecutionTime", this.lastExecutionTime.ToString("yyyy_MM_ddTHH_mm_ss"));
			builder.Write("nextExecutionTime", this.nextExecutionTime.ToString("yyyy_MM_ddTHH_mm_ss"));
		}

		/// <summary>
		/// The values are read but not stored, so a deserialized task keeps the count and times it
		/// was constructed with.
		/// </summary>
		public override void Deserialize(Parser parser) { // unused on client
			parser.ReadInt32("executionsCount");
			parser.ReadString("lastExecutionTime", false);
			parser.ReadString("nextExecutionTime", false);
		}
	}
#endregion
}
