/*
 * Holds one daily challenge task: a key, a completion flag, and fulfillment and goal counts.
 * Deserialize is the only way to set them, and it reads the four keys that Serialize writes.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.DailyChallenges
{
	public class DailyChallengeTask : Serializable
	{
		private string key;
		public string Key {
			get { return key; }
		}
		
		private bool completed;
		public bool Completed {
			get { return completed; }
		}
		
		private int fulfillment;
		public int Fulfillment {
			get { return fulfillment; }
		}
		
		private int goal;
		public int Goal {
			get { return goal; }
		}
		
		/// <summary>
		/// The parser uses this constructor; a task made this way has a null key and zero counts
		/// until Deserialize runs.
		/// </summary>
		public DailyChallengeTask() {}
		
		public override void Deserialize(Parser parser) {
			key = parser.ReadString("key", false);
			completed = parser.ReadBoolean("c");
			fulfillment = parser.ReadInt32("f");
			goal = parser.ReadInt32("g");
		}
		
		public override void Serialize(Builder builder) {
			builder.Write("key", key);
			builder.Write("c", completed);
			builder.Write("f", fulfillment);
			builder.Write("g", goal);
		}
	}
}
