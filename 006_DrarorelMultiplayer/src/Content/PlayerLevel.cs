/*
 * Holds one player level's id, XP, and coin and cash rewards. It writes them through Builder and
 * reads them back through Parser under the keys id, xp, rsc and rhc.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Content
{
    [System.Serializable]
    public class PlayerLevel : Serializable, IEntity<short>, ISerializable
    {
        private short id;
        public short ID { get { return id; } set { id = value; } }
        /// <summary>
        /// Always returns an empty string, whatever the ID is.
        /// </summary>
        public string Key { get { return string.Empty; } }

        private long xp;
        public long XP { get { return xp; } set { xp = value; } }


        private int rewardSC;
        public int RewardCoins { get { return rewardSC; } set { rewardSC = value; } }
        private int rewardHC;
        public int RewardCash { get { return rewardHC; } set { rewardHC = value; } }

        public override void Serialize(Builder builder)
        {
            builder.Write("id", id);
            builder.Write("xp", xp);
            // Deserialize reads these same keys back with matching widths, so renaming a key on
            // only one side would break the round trip.
            builder.Write("rsc", rewardSC);
            builder.Write("rhc", rewardHC);
        }

        public override void Deserialize(Parser parser)
        {
            // The id is read back as a short, matching how it is written.
            id = parser.ReadInt16("id");
            xp = parser.ReadInt64("xp");
            rewardSC = parser.ReadInt32("rsc");
            rewardHC = parser.ReadInt32("rhc");
        }
    }
}
