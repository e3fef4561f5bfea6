/*
 * Counts the current turn's elapsed time up to a cap and publishes an UpdateMoveTimeEvent on every
 * change. It fires a TimeOutEvent once per turn when the cap is reached. StartNewTurn resets the
 * clock and starts it running, UpdateTime advances it only while it runs, and a pause/resume pair
 * credits the time spent paused.
 */
using System;
using UnityEngine;
using Assets.Scripts.Pool.Events.Match;

namespace Assets.Scripts.Pool.Model
{
	public class MatchTurnModel
	{
		protected UpdateMoveTimeEvent updateTimeEvent;
		private bool timeIsRunning;
		private bool timeOutSent;
		private float turnTime;
		private float turnTotalTime;
		private long pauseTicks;

		public MatchTurnModel()
		{
			updateTimeEvent = new UpdateMoveTimeEvent (0, 0);
			turnTotalTime = Pool.Defs.Settings.MaxTurnTime; 
		}

		public float TurnTime {
			get { return turnTime; }
			protected set { turnTime = value; }
		}

		public float TurnTimeRatio {
			get { return turnTime / turnTotalTime; }
		}

		public float TurnTotalTime {
			get { return turnTotalTime; }
			set { turnTotalTime = value; }
		}
		
		public void ResetTime()
		{
			TurnTime = 0;
		}
		
		protected void IncreaseTime(float deltaT)
		{
			SetTime(TurnTime + deltaT);
		}

		public void SetTime(float turnTime)
		{
			TurnTime = Mathf.Min (turnTime, TurnTotalTime);
			// Remaining time uses the unclamped argument, so it goes negative past the cap: with a
			// cap of 30 and an argument of 32, time is -2 while TurnTime stays 30.
			updateTimeEvent.time = TurnTotalTime - turnTime;
			updateTimeEvent.turnTimeRatio = TurnTimeRatio;
			Pool.Observer.FireEvent(updateTimeEvent);
			
			// Only StartNewTurn clears timeOutSent, so later calls past the cap in the same turn
			// fire no further timeouts.
			if(turnTime >= TurnTotalTime && !timeOutSent)
			{
				Pool.Observer.FireEvent<TimeOutEvent>(new TimeOutEvent());
				timeOutSent = true;
			}
		}
		
		public void UpdateTime(float deltaT)
		{
			if(timeIsRunning)
			{
				SetTime(TurnTime + deltaT);
			}
		}
		
		public void SetAppPaused(bool isPaused)
		{
			// On resume the paused span is converted to seconds (25,000,000 ticks / 10,000,000
			// gives 2.5 s) and is added only if the clock is running.
			if (isPaused) pauseTicks = DateTime.UtcNow.Ticks;
			else UpdateTime((DateTime.UtcNow.Ticks - pauseTicks) / (float)TimeSpan.TicksPerSecond);
		}

		public void StopTime()
		{
			timeIsRunning = false;
		}
		
		public void ResumeTime()
		{
			timeIsRunning = true;
		}
		
		public void StartNewTurn()
		{
			timeIsRunning = true;
			timeOutSent = false;
			SetTime(0);
		}
	}
}
