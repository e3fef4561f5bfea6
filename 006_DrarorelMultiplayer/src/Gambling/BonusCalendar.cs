/*
 * Stores a list of days, each a collection of Money, together with the index of the current day,
 * and serializes them under keys c and d. CurrentDayBonus selects the current day's entry.
 */
using System;
using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Games;

namespace Drarorel.Multiplayer.Gambling
{
	public class BonusCalendar : Serializable
	{
		private short              currentDay;
		private Collection<Collection<Money>> days;
		
		public short CurrentDay {
			get { return this.currentDay; }
			set { this.currentDay = value; }
		}
		

		public Collection<Money> CurrentDayBonus {
			// Returns null when days is null or the index is past the end. For example, with 7
			// days, CurrentDay 3 gives the fourth day's collection and CurrentDay 7 gives null.
			get { return this.days != null && this.days.Count > this.currentDay ? this.days[this.currentDay] : null; }
		}
		
		public Collection<Collection<Money>> Days {
			get { return this.days; }
			set { this.days = value; }
		}

		public BonusCalendar() {
			// A new calendar starts with no days, so CurrentDayBonus is null until days are added.
			this.days = new Collection<Collection<Money>>();
			this.currentDay = 0;
		}

		public override void Deserialize(Parser parser) {
			currentDay = parser.ReadInt16("c");
			days = parser.ReadCollection<Collection<Money>>("d");
		}
		                                                
		public override void Serialize(Builder builder) {
			builder.Write("c", currentDay);
			builder.Write("d", days);
		}                                          
	}
}
