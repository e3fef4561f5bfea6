/*
 * Event carrying a new level and its rewards: a cue plus coin and cash amounts, which arrive as
 * int and are stored as long.
 */
using Drarorel.Multiplayer.Products;

namespace Assets.Scripts.Pool.Events.User
{
	public class LevelUpEvent : AbstractEvent
	{
		public Cue rewardCue;
		public int newLevel;
		public long rewardCoins;
		public long rewardCash;

		public LevelUpEvent(int newLevel,Cue rewardCue, int rewardCoins, int rewardCash)
		{
			this.rewardCue = rewardCue;
			this.newLevel = newLevel;
			this.rewardCoins = rewardCoins;
			this.rewardCash = rewardCash;
		}
	}
}
