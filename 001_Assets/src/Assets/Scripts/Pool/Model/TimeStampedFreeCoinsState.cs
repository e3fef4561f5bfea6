/*
 * Adds a local timestamp to a free-coins state, so the countdown to the next income can be read
 * later without fetching a new state.
 */
using System;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Gambling;

namespace Assets.Scripts.Pool.Model
{
	public class TimeStampedFreeCoinsState : FreeCoinsState
	{
		private DateTime updatedTime;

		public TimeStampedFreeCoinsState (bool isFull, long nextCoinsInSeconds, long nextAmount) 
			: base(isFull, nextCoinsInSeconds, nextAmount)
		{
			MarkUpdateTime();
		}

		public TimeStampedFreeCoinsState (FreeCoinsState state) : base(state.IsFull, state.NextCoinsInSeconds, state.NextAmount)
		{
			MarkUpdateTime();
		}

		public void MarkUpdateTime ()
		{
			updatedTime = DateTime.Now;
		}

		public long GetSecondsToNextIncome ()
		{
			// Subtracts the whole seconds elapsed since the last mark, bounded by MathUtils.Clamp
			// between 0 and NextCoinsInSeconds; 120 with 45 s elapsed gives 75.
			long time = NextCoinsInSeconds - (long)(DateTime.Now - updatedTime).TotalSeconds;
			return MathUtils.Clamp(time, 0L, NextCoinsInSeconds);
		}
	}
}
