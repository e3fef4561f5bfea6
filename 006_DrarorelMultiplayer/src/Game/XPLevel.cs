/*
 * Describes one experience level: the XP it requires and the coin, cash and cue rewards it grants.
 * Serialize and Deserialize move all five fields under matching keys.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Game
{
    public class XPLevel : ISerializable
    {
        /// <summary>
        /// A byte, so levels run from 0 to 255; it is read back with ReadByte to match.
        /// </summary>
        private byte level;
        private long xpRequired;
        private int rewardCoins;
        private int rewardCash;
        private short rewardCue;

        /// <summary>
        /// Sets the level and the rewards to zero, which they would hold anyway. xpRequired is left
        /// at its default of 0.
        /// </summary>
        public XPLevel()
        {
            level = 0;
            rewardCash = 0;
            rewardCoins = 0;
            rewardCue = 0;
        }

        public byte Level
        {
            get { return level; }
            set { level = value; }
        }

        /// <summary>
        /// Read-only, unlike the reward properties, so only Deserialize sets it.
        /// </summary>
        public long XPRequired
        {
            get { return xpRequired; }
        }

        public int RewardCoins
        {
            get { return rewardCoins; }
            set { rewardCoins = value; }
        }

        public int RewardCash
        {
            get { return rewardCash; }
            set { rewardCash = value; }
        }

        public short RewardCue
        {
            get { return rewardCue; }
            set { rewardCue = value; }
        }

        public void Serialize(Builder builder)
        {
            builder.Write("level", level);
            builder.Write("xpRequired", xpRequired);
            builder.Write("rewardCoins", rewardCoins);
            builder.Write("rewardCash", rewardCash);
            builder.Write("rewardCue", rewardCue);
        }

        public void Deserialize(Parser parser)
        {
            level = parser.ReadByte("level");
            xpRequired = parser.ReadInt64("xpRequired");
            rewardCoins = parser.ReadInt32("rewardCoins");
            rewardCash = parser.ReadInt32("rewardCash");
            rewardCue = parser.ReadInt16("rewardCue");
        }
    }
}
