/*
 * Runs aim-line simulations on one background worker and posts their results to the main thread.
 * Simulate stores the latest request and signals the wait handle. The worker loop takes whatever
 * request is pending, so a newer request replaces an unprocessed one, and runs the handler given
 * to Init. Init must run before Simulate or Stop, because both use currentState.
 */
using System;
using System.Threading;
using Drarorel;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Physics.Framework.Simulation;
using Drarorel.Runtime;
using Drarorel.Threading;

namespace Assets.Scripts.Pool.Physics
{
	public static class AimLineJob
	{
		private static Func<ShotStartData, int, IFirstCollisionSimulationData> computeHandler;
		private static ShotStartData nextShotData;
		private static Action<IFirstCollisionSimulationData> onDone;

		private static Worker<ItemState> worker;
		private static ItemState currentState;

		public static void Init (Func<ShotStartData, int, IFirstCollisionSimulationData> handler)
		{
			worker = WorkerFactory.Create<ItemState>("AimLineActionWorker", AimLineAction, 1, false, false, -1);
			// Cancelling the previous state ends its loop and wakes it if it is waiting.
			if (currentState != null) currentState.Cancel();
			currentState = new ItemState();
			computeHandler = handler;
			worker.Enqueue(currentState);
		}

		public static void Stop (bool quit)
		{
			// Clearing onDone drops results already queued for the main thread; without quit the
			// loop is only woken, not ended.
			onDone = null;
			currentState.mre.Set();
			if (quit)
			{
				currentState.cancelled = true;
			}
		}

		public static void Simulate (ShotStartData shotData, Action<IFirstCollisionSimulationData> aimLineDone)
		{
			// The request is copied, so later changes to the caller's object do not reach the
			// worker.
			ShotStartData d = nextShotData = new ShotStartData
			{
				Direction = shotData.Direction,
				ForcePower = shotData.ForcePower,
				SpinPower = shotData.SpinPower,
				SpinX = shotData.SpinX,
				SpinY = shotData.SpinY
			};
			onDone = aimLineDone;
			currentState.cancelled = false;
			currentState.mre.Set();
		}

		private static void AimLineAction (ItemState state)
		{
			while (!state.cancelled)
			{
				if (nextShotData == null)
				{
					// The loop blocks only when no request is pending; a request that arrives
					// while a computation runs is picked up on the next pass.
					state.mre.WaitOne();
				}
				var shotData = nextShotData;
				nextShotData = null;
				if (shotData != null)
				{
					var aimLineResult = computeHandler(shotData, 0);
					OnComputed(aimLineResult, state);
				}
			}
		}

		private static void OnComputed (IFirstCollisionSimulationData aimLineResult, ItemState state)
		{
			ApplicationMain appMain = ApplicationManager.Get<ApplicationFramework>() as ApplicationMain;

			appMain.Dispatcher.MainThreadExecute(() =>
			{
				// Checked on the main thread when the callback runs, so results for a cancelled
				// state are dropped, and so are null results from a failed simulation.
				if (state.cancelled) return;
				if (aimLineResult == null) return;
				try
				{
					if (onDone != null) onDone(aimLineResult);
				}
				catch (Exception e)
				{
					Logger.WriteError(e);
				}
			});
		}

		private class ItemState
		{
			internal bool cancelled;
			internal ManualResetEvent mre;

			public ItemState ()
			{
				cancelled = false;
				mre = new ManualResetEvent(false);
			}

			public void Cancel ()
			{
				cancelled = true;
				mre.Set();
			}
		}
	}
}
