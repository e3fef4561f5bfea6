/*
 * Replays precomputed per-ball simulation frames on Unity transforms as a coroutine. simData holds
 * every ball's frames back to back, and frameCounts says how many belong to each ball, in
 * transform order. Each frame, Play fires events whose time has passed and interpolates each
 * transform between the two frames around the elapsed time. At the end it fires the remaining
 * events and invokes PlaybackFinishedAction. Subclasses react through TriggerEvent and the start
 * and finish hooks.
 */
using System;
using System.Collections;
using Assets.Scripts.Pool.Events.Match;
using Drarorel.Multiplayer.Simulation;
using UnityEngine;

namespace Assets.Scripts.Pool.Physics
{
	public class PhxPlayback
	{
		/// <summary>
		/// Ticks are scaled by this to seconds, so a tick is one millisecond: 1500 ticks play at
		/// 1.5 s.
		/// </summary>
		private const float TICKS_TO_MS = 0.001f;

		public Action PlaybackFinishedAction;

		private Transform[] transforms;
		private int[] frameCounts;
		private SimulationData[] simData;
		private EventData[] eventData;
		/// <summary>
		/// One flag per ball, so the final frame is written to its transform only once.
		/// </summary>
		private bool[] lastFrameProcessed;
		private int worldScale;

		public PhxPlayback (Transform[] transforms, int[] frameCounts, SimulationData[] simData, EventData[] eventData, int worldScale)
		{
			this.transforms = transforms;
			this.frameCounts = frameCounts;
			this.simData = simData;
			this.eventData = eventData;
			this.lastFrameProcessed = new bool[frameCounts.Length];
			this.worldScale = worldScale;

			if (transforms.Length != frameCounts.Length)
			{
				throw new IndexOutOfRangeException("Size of transforms and frameCounts arrays must match.");
			}
		}

		public bool IsPlaying { get; private set; }

		public IEnumerator Play ()
		{
			PlaybackStarted();

			// Builds each ball's offset into simData and takes the duration as the largest
			// last-frame time; frameCounts {3, 5} give offsets 0 and 3, with last frames at
			// simData[2] and simData[7].
			int[] startIndices = new int[frameCounts.Length];
			int[] currentIndices = new int[frameCounts.Length];
			int index = 0;
			float duration = 0;
			for (int i = 0; i < frameCounts.Length; i++)
			{
				startIndices[i] = index;
				index += frameCounts[i];
				duration = Math.Max(simData[index - 1].Ticks / 1000.0f, duration);
			}

			float startTime = Time.time;
			float currentTime = 0;
			int eventIndex = 0;
			while (currentTime <= duration)
			{
				// eventData must be sorted by tick: the scan stops at the first future event, and
				// eventIndex resumes from there on the next frame.
				for (int i = eventIndex; i < eventData.Length; i++)
				{
					if (eventData[i].Ticks * TICKS_TO_MS <= currentTime)
					{
						eventIndex = i + 1;
						TriggerEvent(eventData[i]);
					}
					else
					{
						break;
					}
				}

				for (int i = 0; i < frameCounts.Length; i++)
				{
					int key = currentIndices[i];

					// Moves this ball's key forward while the next frame's time is already behind;
					// keys never move back, so each pass does little work.
					while (key + 1 < frameCounts[i] && simData[startIndices[i] + key + 1].Ticks / 1000.0f < currentTime)
					{
						key++;
					}
					currentIndices[i] = key;
					
					int simDataKey = key + startIndices[i];

					SimulationData firstFrameData = simData[simDataKey];
					// Physics X/Y map to Unity X/Z, divided by worldScale, at a fixed height of
					// 0.25; X 1500 with scale 1000 gives 1.5.
					Vector3 firstPosition = new Vector3(firstFrameData.Transform.Position.X / (float)worldScale, 0.25f, firstFrameData.Transform.Position.Y / (float)worldScale);
					Quaternion firstRotation = new Quaternion(firstFrameData.Transform.Rotation.X, firstFrameData.Transform.Rotation.Y, firstFrameData.Transform.Rotation.Z, firstFrameData.Transform.Rotation.W);
					
					// A ball that has reached its last frame is snapped to it once and then left
					// untouched.
					if (key == frameCounts[i] - 1)
					{
						if (!lastFrameProcessed[i])
						{
							transforms[i].localPosition = firstPosition;
							transforms[i].rotation = firstRotation;
							lastFrameProcessed[i] = true;
						}
						continue;
					}

					SimulationData secondFrameData = simData[simDataKey + 1];
					float frameDuration = (secondFrameData.Ticks - firstFrameData.Ticks) * TICKS_TO_MS;
					float factor;
					// Frames less than 1 ms apart jump straight to the second frame, which avoids
					// dividing by a near-zero duration.
					if (frameDuration < TICKS_TO_MS)
					{
						factor = 1;
					}
					else
					{
						factor = Mathf.Clamp((currentTime - firstFrameData.Ticks * TICKS_TO_MS) / frameDuration, 0, 1);
					}

					Vector3 secondPosition = new Vector3(secondFrameData.Transform.Position.X / (float)worldScale, 0.25f, secondFrameData.Transform.Position.Y / (float)worldScale);
					transforms[i].localPosition = Vector3.Lerp(firstPosition, secondPosition, factor);


					Quaternion secondRotation = new Quaternion(secondFrameData.Transform.Rotation.X, secondFrameData.Transform.Rotation.Y, secondFrameData.Transform.Rotation.Z, secondFrameData.Transform.Rotation.W);
					transforms[i].rotation = Quaternion.Lerp(firstRotation, secondRotation, factor);
					
				}
				// Waits one rendered frame; elapsed time is measured from the start, so a slow
				// frame skips ahead instead of slowing playback.
				yield return null;
				currentTime = Time.time - startTime;
			}

			// Events timed after the last elapsed time checked in the loop are fired here, so
			// every event fires exactly once.
			for (int i = eventIndex; i < eventData.Length; i++)
			{
				TriggerEvent(eventData[i]);
			}

			PlaybackFinished();
		}

		protected virtual void PlaybackFinished ()
		{
			IsPlaying = false;

			if (PlaybackFinishedAction != null)
			{
				PlaybackFinishedAction();
			}
		}

		protected virtual void PlaybackStarted ()
		{
			IsPlaying = true;

			Pool.Observer.FireEvent(new PhysxAnimationStartedEvent());
		}

		protected virtual void TriggerEvent (EventData e)
		{
		}
	}
}
