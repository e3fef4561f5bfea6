/*
 * A generic state machine that allows a change only if the exact (current, impulse, target) triple
 * was registered, unless doCheckStateTransition is turned off. A rejected change is logged as a
 * warning and leaves the state unchanged. Listeners on OnStateChange get the old and new state
 * after the field is updated.
 */
using System;
using System.Collections.Generic;
using Drarorel.Diagnostics;

namespace Assets.Scripts.Pool.Controller.AppFsm
{
	using Assets.Scripts.Utils;
	
	public abstract class SubFsm<TState, TImpulse>
	{
		public Action<TState, TState> OnStateChange;

		protected HashSet<Tuple<TState, TImpulse, TState>> transitionTable;

		protected bool doCheckStateTransition;
		
		private TState state;
		public TState State
		{
			get { return state; }
		}

		public SubFsm(TState initialState)
		{
            doCheckStateTransition = true;
			state = initialState; 
			transitionTable = new HashSet<Tuple<TState, TImpulse, TState>>();
			
			// Runs from the base constructor, before a derived constructor's body, so overrides
			// must not rely on fields that body sets.
			DefineTransitions();
		}

		protected virtual void DefineTransitions()
		{}
		
		protected void AddTransition(TState oldState, TImpulse impulse, TState newState)
		{
			transitionTable.Add(new Tuple<TState, TImpulse, TState>(oldState, impulse, newState));
		}

		protected bool CheckTransition(TState newState, TImpulse impulse)
		{
			// Tuple equality is by value, so a freshly built triple matches a registered one.
			if (doCheckStateTransition && !transitionTable.Contains(new Tuple<TState, TImpulse, TState>(state, impulse, newState)))
			{
			    Logger.WriteWarning("Unauthorized state change", $"From {state} to {newState} by impulse {impulse}");
				return false;
			}

			return true;
		}
		
		public void ChangeState(TState newState, TImpulse impulse)
		{
			if (!CheckTransition(newState, impulse)) return;
			
		    Logger.WriteDebug(GetType().Name + ".ChangeState", "ChangeState from: " + state + " to: " + newState);
			TState oldState = state;
			state = newState;
			
			if (OnStateChange != null)
			{
				OnStateChange(oldState, newState);
			}
		}
	}
}
