/*
 * Turns a recorded shot (per-ball simulation frames plus shot events) into candidate camera cuts
 * for the replay. AnalyzePlayback works out whose turn the shot was and calls the subclass's
 * AnalyzeData only when that side matches the turn filter given at construction; otherwise it
 * returns an empty list. All helpers read one flat layout: simData holds every ball's frames back
 * to back, and frameCounts[i] is how many belong to ball i. FrameStartingIndices turns those
 * counts into offsets, and the position, distance, velocity and timing helpers index simData
 * through them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Assets.Scripts.Pool.Physics;
using Assets.Scripts.Pool.View.Camera.Director.Cuts;
using Assets.Scripts.Utils;

using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Rules;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Physics.Framework;
using ShotData = Drarorel.Physics.Framework.ShotData;


namespace Assets.Scripts.Pool.View.Camera.Director.Analyzers
{
	public abstract class AbstractPlaybackAnalyzer
	{
		public enum TurnType
		{
			Owner,
			Opponent,
			Both,
		}

		/// <summary>
		/// Frame and event Ticks are divided by this to get seconds, so 1000 ticks make one second.
		/// </summary>
		protected float TICKS_PER_SECOND = 1000.0f;

		private TurnType turnType;
		protected Match match;

		protected AbstractPlaybackAnalyzer(Match match, TurnType turnType)
		{
			this.turnType = turnType;
			this.match = match;
		}

		public List<AbstractCameraCut> AnalyzePlayback(ShotData shData, ShotResultData shrData)
		{
			var ownerTurn = false;
			// A shot result, when present, decides the turn by its PlayerID; without one the
			// match's current turn is used.
			if (shrData != null)
			{
				ownerTurn = (shrData.PlayerID == Pool.Model.Owner.UserID);
			}
			else
			{
				ownerTurn = match.IsOwnerTurn();
			}

			// Both always passes; Owner and Opponent pass only when the shot belongs to that side.
			if (turnType == TurnType.Both || (turnType == TurnType.Owner && ownerTurn == true) || (turnType == TurnType.Opponent && ownerTurn == false))
			{
				return this.AnalyzeData(shData, shrData);
			}
			else
			{
				return new List<AbstractCameraCut>();
			}
		}

		protected abstract List<AbstractCameraCut> AnalyzeData(ShotData shData, ShotResultData shrData);

		/// <summary>
		/// Running sum of the counts: {3, 5, 2} gives starts {0, 3, 8}. An empty array gives an
		/// empty result.
		/// </summary>
		protected int[] FrameStartingIndices(int[] frameCounts)
		{
			var numBalls = frameCounts.Length;
			var startIndices = new int[numBalls];
			var nextStart = 0;
			for (var i = 0; i < numBalls; i++)
			{
				startIndices[i] = nextStart;
				nextStart += frameCounts[i];
			}
			return startIndices;
		}

		protected Vector2i[] BallsInitialPositions(SimulationData[] simData, int[] frameCounts)
		{
			var numBalls = frameCounts.Length;
			var startIndices = FrameStartingIndices(frameCounts);
			var positions = new Vector2i[numBalls];
			for (var i = 0; i < numBalls; i++)
			{
				// Reads the first frame of each ball's block.
				positions[i] = simData[startIndices[i]].Transform.Position;
			}
			return positions;
		}

		protected Vector2i[] BallsFinalPositions(SimulationData[] simData, int[] frameCounts)
		{
			var numBalls = frameCounts.Length;
			var startIndices = FrameStartingIndices(frameCounts);
			var positions = new Vector2i[numBalls];
			for (var i = 0; i < numBalls; i++)
			{
				// Reads the last frame of each block: start + count - 1, so with counts {3, 5, 2}
				// ball 1 reads index 7.
				positions[i] = simData[startIndices[i] + frameCounts[i] - 1].Transform.Position;
			}
			return positions;
		}

		protected float[] BallsTravelDistance(SimulationData[] simData, int[] frameCounts)
		{
			var numBalls = frameCounts.Length;
			var distances = new float[numBalls];
			var initialPositions = this.BallsInitialPositions(simData, frameCounts);
			var finalPositions = this.BallsFinalPositions(simData, frameCounts);
			for (var i = 0; i < numBalls; i++)
			{
				// Straight-line distance from first to last position, not path length, so a ball
				// that ends where it started gives 0.
				distances[i] = finalPositions[i].DistanceTo(initialPositions[i]);
			}
			return distances;
		}

		/// <summary>
		/// Returns the position of the last frame of this ball whose Ticks is at or below the
		/// requested ticks. If the first frame is already later, the first frame's position is
		/// returned.
		/// </summary>
		protected Vector2i BallPositionInTicks(SimulationData[] simData, int[] frameCounts, int ballId, int ticks)
		{
			var startIndices = FrameStartingIndices(frameCounts);
			var current = simData[startIndices[ballId]].Transform.Position;
			for (int i = 0; i < frameCounts[ballId]; i++)
			{
				var frame = simData[startIndices[ballId] + i];
				if (frame.Ticks > ticks)
				{
					break;
				}
				current = frame.Transform.Position;
			}
			return current;
		}

		/// <summary>
		/// The loop leaves i at the first frame past ticks, or at frameCount if none is. The result
		/// is the displacement between frames i-1 and i+1, clamped to the ball's block, with the 2D
		/// Y mapped to Z, in table units rather than per second. With the default ticks, i equals
		/// frameCount, both indices clamp to the last frame and the result is zero.
		/// </summary>
		protected UnityEngine.Vector3 BallVelocity(SimulationData[] simData, int[] frameCounts, int ballId, int ticks = int.MaxValue)
		{
			var startIndices = FrameStartingIndices(frameCounts);

			var frameCount = frameCounts[ballId];
			var i = 0;
			for (; i < frameCount; i++)
			{
				var frame = simData[startIndices[ballId] + i];
				if (frame.Ticks > ticks)
				{
					break;
				}
			}

			Vector2i prev = simData[startIndices[ballId] + System.Math.Max(i - 1, 0)].Transform.Position;
			Vector2i next = simData[startIndices[ballId] + System.Math.Min(i + 1, frameCount - 1)].Transform.Position;

			return new UnityEngine.Vector3(next.X - prev.X, 0, next.Y - prev.Y);
		}

		protected int TicksOfLastFrame(SimulationData[] simData, int[] frameCounts, int ballId)
		{
			var startIndices = FrameStartingIndices(frameCounts);
			return simData[startIndices[ballId] + frameCounts[ballId] - 1].Ticks;
		}

		/// <summary>
		/// Distance from the ball centre to the pocket trigger's edge; negative when the centre
		/// lies inside the trigger radius.
		/// </summary>
		protected float DistanceFromPocket(TriggerBody pocket, Vector2i ballPosition)
		{
			return pocket.position.DistanceTo(ballPosition) - pocket.radius;
		}
	}
}
