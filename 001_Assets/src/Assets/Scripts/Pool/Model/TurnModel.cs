/*
 * Tracks the time spent in the current turn and ends the turn once it reaches the configured
 * maximum. The abstract base accumulates time, publishes the remaining time and the elapsed ratio
 * through one reused UpdateMoveTimeEvent, and on turn end stops aiming, sends a default shot and
 * resets the clock. The PvP variant ends only the owner's turn on timeout and, when the app
 * resumes, charges the paused time to the turn. The PvE variant ends any turn on timeout.
 */
using System;
using UnityEngine;
using Drarorel.Multiplayer.Matches;
using Assets.Scripts.Pool;
using Drarorel.Multiplayer.Rooms.Messages;
using Assets.Scripts.Pool.Events;
using Drarorel.Multiplayer.Users;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Pool.Model
{
    public abstract class AMatchTurnModel
    {
		/// <summary>
		/// Created once and refilled on every update, so no new event is allocated per frame.
		/// </summary>
		protected UpdateMoveTimeEvent updateTimeEvent;
		protected long pauseTicks;

		public float TurnTime { get; protected set; }

		public float TurnTimeRatio { get; protected set; }

		public AMatchTurnModel()
		{
			updateTimeEvent = new UpdateMoveTimeEvent(0,0);
		}

        /// <summary>
        /// Zeroes both values without firing an update event; EndTurn calls it last.
        /// </summary>
        public void ResetTime()
        {
            TurnTime = 0f;
			TurnTimeRatio = 0f;
        }


		public abstract void UpdateTime(float deltaT);

        protected virtual void EndTurn()
        {
			Pool.Observer.FireEvent<AimStoppedEvent>(new AimStoppedEvent());
			// Sends a default-constructed shot for the expired turn before the clock is reset.
			Pool.Service.Platform.Context.User.MsgSender.SendShot(new ShotData());
			ResetTime();
		}

        protected virtual void IncreaseTime(float deltaT)
        {
            TurnTime += deltaT;
            // With MaxTurnTime 30 and TurnTime 15 the ratio is 0.5 and the event reports 15
            // remaining; once TurnTime exceeds the maximum the remaining time goes negative.
            TurnTimeRatio = TurnTime / Pool.Defs.Settings.MaxTurnTime;

			updateTimeEvent.time = Pool.Defs.Settings.MaxTurnTime - TurnTime;
			updateTimeEvent.turnTimeRatio = TurnTimeRatio;

			Pool.Observer.FireEvent<UpdateMoveTimeEvent>(updateTimeEvent);

		}

		public virtual void SetAppPaused(bool isPaused)
		{
		}
	}

	public class PvpMatchTurnModel : AMatchTurnModel
	{


		public override void UpdateTime(float deltaT)
		{
			IncreaseTime(deltaT);

			// This is a needed fail-safe in cases the shot doesn't finish
			if (Pool.Model.Match.IsOwnerTurn() && TurnTime >= Pool.Defs.Settings.MaxTurnTime)
			{
				// Only the owner's side ends its own turn, so the two PvP devices do not both send
				// a shot for the same turn.
				EndTurn();
			}
		}

		public override void SetAppPaused(bool isPaused)
		{

			if (isPaused)
			{
				// Records the pause moment in UTC ticks so the resume branch can measure the gap.
				pauseTicks = DateTime.UtcNow.Ticks;
			}
			else
			{
				// Ticks converted to seconds: 30,000,000 ticks divided by 10,000,000 per second
				// gives 3, added in one update that may end the turn at once.
				float dt = (DateTime.UtcNow.Ticks - pauseTicks) / (float)TimeSpan.TicksPerSecond;
				UpdateTime(dt);
			}
		}
	}

	/// <summary>
	/// Does not override SetAppPaused, so time spent paused is not added to the turn.
	/// </summary>
	public class PveMatchTurnModel : AMatchTurnModel
	{
		public override void UpdateTime(float deltaT)
		{
			IncreaseTime(deltaT);

			// This is a needed fail-safe in cases the shot doesn't finish
			if (TurnTime >= Pool.Defs.Settings.MaxTurnTime)
			{
				// Ends the turn on timeout regardless of whose turn it is, unlike the PvP model.
				EndTurn();
			}
		}
	}
}
