/*
 * Holds daily challenge state as event data: the NextStart time, a completion flag, the task list
 * and a BonusCalendar. All of it is read-only from outside and is filled only by Deserialize,
 * which reads keys n, c, t and w in the same order that Serialize writes them.
 */
using System;
using Drarorel.Principal;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Gambling;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.DailyChallenges
{
	public class DailyChallengeProgress : Serializable, IEventData
	{
		private DateTime nextStart;
		public DateTime NextStart {
			get { return nextStart; }
		}
		
		private bool completed;
		public bool Completed {
			get { return completed; }
		}
		
		private Collection<DailyChallengeTask> tasks;
		public Collection<DailyChallengeTask> Tasks {
			get { return tasks; }
		}
		
		private BonusCalendar week;
		public BonusCalendar Week {
			get { return week; }
		}
		
		/// <summary>
		/// Leaves tasks and week null until Deserialize runs.
		/// </summary>
		public DailyChallengeProgress() {}
		
		public override void Deserialize(Parser parser) {
			nextStart = parser.ReadDateTime("n");
			completed = parser.ReadBoolean("c");
			tasks = parser.ReadCollection<DailyChallengeTask>("t");
			week = parser.Read<BonusCalendar>("w");
		}
		
		public override void Serialize(Builder builder) {
			builder.Write("n", nextStart);
			builder.Write("c", completed);
			builder.Write("t", tasks);
			builder.Write("w", week);
		}
	}
}
