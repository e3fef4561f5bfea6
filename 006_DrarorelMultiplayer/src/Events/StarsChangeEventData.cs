/*
 * Carries a star total and a star delta as event data. The two-argument constructor sets both
 * values, and Serialize and Deserialize map them to keys s and sd in the same order.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Principal;

namespace Drarorel.Multiplayer.Events
{
	[Serializable]
	public class StarsChangeEventData : Serializable, IEventData
	{		
		private int stars;
		private int starsDelta;
		
		public int Stars {
			get { return stars; }
		}
		
		public int StarsDelta {
			get { return starsDelta; }
		}
		
		/// <summary>
		/// The parameterless form exists for deserialization; both values start at zero.
		/// </summary>
		public StarsChangeEventData() {}
		
		public StarsChangeEventData(int stars, int starsDelta) {
			this.stars = stars;
			this.starsDelta = starsDelta;
		}

		#region IConvertibleSerializable implementation
		
        public override void Deserialize(Drarorel.Serialization.Parser parser) {
			stars = parser.ReadInt32("s");
			starsDelta = parser.ReadInt32("sd");
		}
		
        public override void Serialize(Drarorel.Serialization.Builder builder) {
			builder.Write("s", stars);
			builder.Write("sd", starsDelta);
		}
		#endregion
	}
}
