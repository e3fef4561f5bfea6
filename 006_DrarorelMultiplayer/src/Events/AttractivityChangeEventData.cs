/*
 * Carries one long attractivity value under the single-letter key a. The property is read-only, so
 * only Deserialize sets it, and a new instance holds zero.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Principal;

namespace Drarorel.Multiplayer.Events
{
	/// <summary>
	/// Event that carries the player's new attractivity.
	/// </summary>
	[Serializable]
	public class AttractivityChangeEventData : Serializable, IEventData
	{
		private long attractivity;

		public AttractivityChangeEventData() {}

		public long Attractivity {
			get { return attractivity; }
		}

        public override void Deserialize(Drarorel.Serialization.Parser parser) {
			attractivity = parser.ReadInt64("a");
		}

        public override void Serialize(Drarorel.Serialization.Builder builder) {
			builder.Write("a", attractivity);
		}
	}
}
