/*
 * Describes a failed network call and lets one thread block in Wait until another decides, through
 * Resolve, whether the call should be retried. The ManualResetEvent is created lazily under
 * syncRoot by whichever of Wait and Resolve runs first. When the configured guard span is
 * positive, Wait schedules a job that resolves without retry if nobody has, so the waiter is held
 * for at most that span plus a margin.
 */
using System;
using System.Threading;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Drarorel.Diagnostics;
using Drarorel.Threading;
using Drarorel.Utilities;

namespace Drarorel.Net
{
	public class NetErrorArgs : Serializable
	{
		private object syncRoot;
		private string method;
		private ServiceError details;
		
		private bool retry;
		private bool resolved;
		private ManualResetEvent mre;
		private DateTime createTime;
		private TimeSpan autoResolveTimeSpan;
		
		public NetErrorArgs(string method, ServiceError details)
		{
			this.syncRoot = new object();
			
			this.method = method;
			this.details = details;
			
			this.autoResolveTimeSpan = ConfigUtil.GetTimeSpan("netError.timeout.guard", DateTimeUtil.TS_MINUTES_05);
			this.createTime = DateTime.UtcNow;
		}
		
		public ServiceErrorType Status
		{
			get { return this.details.Type; }
		}
		
		public string Method
		{
			get { return this.method; }
		}
		
		public ServiceError Details
		{
			get { return this.details; }
		}
		
		public bool Retry
		{
			get { return this.retry; }
			set { this.retry = value; }
		}
		
		public bool Resolved
		{
			get { return this.resolved; }
		}
		
		/// <summary>
		/// Time left until the guard resolves the error. It is negative once the span has passed,
		/// and TimeSpan.MinValue when the guard is disabled by a non-positive span.
		/// </summary>
		public TimeSpan AutoResolveIn
		{
			get
			{
				if (this.autoResolveTimeSpan.Ticks > 0)
				{
					return this.createTime + this.autoResolveTimeSpan - DateTime.UtcNow;
				}
				
				return TimeSpan.MinValue;
			}
		}
		
		public void Resolve(bool retry)
		{
			lock (this.syncRoot)
			{
				if (this.mre == null)
				{
					this.mre = new ManualResetEvent(false);
				}
			}
			
			// retry and resolved are written before Set, so the released waiter reads the
			// decision.
			this.retry = retry;
			this.resolved = true;
			
			this.mre.Set();
		}
		
		public void Wait()
		{
			lock (this.syncRoot)
			{
				if (this.mre == null)
				{
					this.mre = new ManualResetEvent(false);
				}
				
				// A Resolve that already happened makes Wait return at once without scheduling the
				// guard job.
				if (this.mre.WaitOne(TimeSpan.Zero))
				{
					return;
				}
			}
			
			if (this.autoResolveTimeSpan.Ticks > 0)
			{
				JobFactory.Register(this.autoResolveTimeSpan, (o) => {
					if ((o is NetErrorArgs) && !((NetErrorArgs)o).Resolved)
					{
						((NetErrorArgs)o).Resolve(false);
					}
				}, this, null);
				
				// The extra TS_SECONDS_05 beyond the guard span gives the scheduled job room to
				// resolve before this wait times out on its own.
				this.mre.WaitOne(this.autoResolveTimeSpan.Add(DateTimeUtil.TS_SECONDS_05));
			}
			else
			{
				this.mre.WaitOne();
			}
		}
		
		public override void Serialize(Builder builder)
		{
			builder.Write("method", method);
			// detailEx is an empty string when the error carries no exception.
			builder.Write("detail", details.ToString());
			builder.Write("detailEx", details.Ex != null ?
			              	(ExceptionUtil.ToHeader(details.Ex) + Environment.NewLine
			              	 + ExceptionUtil.ToMessage(details.Ex, false) + ExceptionUtil.ToTrace(details.Ex, false)) :
			              	(string.Empty));
		}
		
		public override void Deserialize(Parser parser)
		{
		}
	}
}
