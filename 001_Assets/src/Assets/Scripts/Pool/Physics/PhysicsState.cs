/*
 * Holds a snapshot of every ball's integer position and pocketed flag, indexed by ball, and
 * compares snapshots by value. Equality ignores where a pocketed ball sits. The hash uses only the
 * ball count, so equal states always hash alike.
 */
using System.Text;
using Drarorel.Multiplayer.Maths;

namespace Assets.Scripts.Pool.Physics
{
	/// <summary>
	/// Positions and pocketed flags of all balls, in ball order. Two states are equal when every
	/// ball has the same flag and every ball on the table the same position.
	/// </summary>
	public class PhysicsState
	{
		public struct BallPhysicsState
		{
			public Vector2i Position;
			public bool Pocketed;
		}

		private readonly BallPhysicsState[] ballStates;

		/// <summary>
		/// Both arrays are read by the same index: positions sets the ball count, and pocketed
		/// needs at least that many entries.
		/// </summary>
		public PhysicsState(Vector2i[] positions, bool[] pocketed)
		{
			ballStates = new BallPhysicsState[positions.Length];
			for (int i = 0; i < positions.Length; i++)
			{
				ballStates[i].Position = positions[i];
				ballStates[i].Pocketed = pocketed[i];
			}
		}

		public BallPhysicsState[] BallStates
		{
			get { return ballStates; }
		}

		public static bool operator ==(PhysicsState a, PhysicsState b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null) || a.ballStates.Length != b.ballStates.Length)
			{
				return false;
			}
			for (int i = 0; i < a.ballStates.Length; i++)
			{
				BallPhysicsState x = a.ballStates[i];
				BallPhysicsState y = b.ballStates[i];
				if (x.Pocketed != y.Pocketed)
				{
					return false;
				}
				// Only balls still on the table compare positions, so ball 3 pocketed in both
				// states, once at (10,20) and once at (0,0), still matches.
				if (!x.Pocketed && (x.Position.X != y.Position.X || x.Position.Y != y.Position.Y))
				{
					return false;
				}
			}
			return true;
		}

		public static bool operator !=(PhysicsState a, PhysicsState b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj as PhysicsState;
		}

		public override int GetHashCode()
		{
			return ballStates.Length;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < ballStates.Length; i++)
			{
				// A ball on the table prints as "2:(150,300) ", a pocketed one as "2:pocketed ".
				sb.Append(i).Append(ballStates[i].Pocketed ? ":pocketed " : ":(")
					.Append(ballStates[i].Pocketed ? "" : ballStates[i].Position.X + "," + ballStates[i].Position.Y + ") ");
			}
			return sb.ToString();
		}
	}
}
