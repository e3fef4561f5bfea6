namespace Assets.Scripts.Pool.Utils.Time
{
	/// <summary>
	/// A window of time given as start and end in Unix seconds; a window with neither set (both
	/// zero) never expires and is never available.
	/// </summary>
	public class ExpirationValue
	{
		public class RemainingInfo
		{
			public ExpirationStatus Status;
			/// <summary>
			/// Seconds until the window opens (Immature) or closes (Available); zero otherwise.
			/// </summary>
			public long Time;
		}

		private readonly long start;
		private readonly long end;

		public ExpirationValue(long start, long end)
		{
			this.start = start;
			this.end = end;
		}

		public bool IsAvailable()
		{
			return GetRemainingInfo().Status == ExpirationStatus.Available;
		}

		public RemainingInfo GetRemainingInfo()
		{
			if (start == 0 && end == 0)
			{
				return new RemainingInfo { Status = ExpirationStatus.NotExpiration };
			}
			long now = Facebook.Unity.Utilities.TotalSeconds(System.DateTime.UtcNow);
			if (now < start)
			{
				return new RemainingInfo { Status = ExpirationStatus.Immature, Time = start - now };
			}
			if (now >= end)
			{
				return new RemainingInfo { Status = ExpirationStatus.Overdue };
			}
			return new RemainingInfo { Status = ExpirationStatus.Available, Time = end - now };
		}
	}
}
