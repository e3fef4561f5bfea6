/*
 * Describes one player rank: an ID, a key, a name, a level and five increase values. All of these
 * are shorts except the two strings. Unlike the other content classes here, every property has a
 * public setter, so an instance can be built in code as well as filled by Deserialize. Serialize
 * and Deserialize use the same nine keys with no version check, so the two must be edited together
 * to stay compatible.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Content
{
    [System.Serializable]
    public class PlayerRank : Serializable, IEntity<short>
    {
        /// <summary>
        /// Six fixed short values from 1 to 6 in rising order. Nothing in this class compares them
        /// with id or level.
        /// </summary>
        public const short NOVICE = 1;
        public const short AMATEUR = 2;
        public const short SEMIPRO = 3;
        public const short PROFESSIONAL = 4;
        public const short CHAMPION = 5;
        public const short LEGEND = 6;
        
        private short id;
        private string key;
        private string name;
        private short level;
        private short increaseSC;
        private short increaseHC;
        private short increaseReward;
        private short increaseFreeCoins;
        private short increaseTables;

        public short ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public short Level
        {
            get { return level; }
            set { level = value; }
        }

        public short IncreaseSC
        {
            get { return increaseSC; }
            set { increaseSC = value; }
        }

        public short IncreaseHC
        {
            get { return increaseHC; }
            set { increaseHC = value; }
        }

        public short IncreaseReward
        {
            get { return increaseReward; }
            set { increaseReward = value; }
        }

        public short IncreaseFreeCoins
        {
            get { return increaseFreeCoins; }
            set { increaseFreeCoins = value; }
        }

        public short IncreaseTables
        {
            get { return increaseTables; }
            set { increaseTables = value; }
        }

        public PlayerRank() { }

        public override void Serialize(Builder builder)
        {
            builder.Write("id", id);
            // The key field is written under "key", not the "k" that Minigame uses, and
            // Deserialize must read that same name.
            builder.Write("key", key);
            builder.Write("n", name);
            builder.Write("l", level);
            // Each increase value is a short, so any value set through the properties must stay
            // within -32768 to 32767.
            builder.Write("isc", increaseSC);
            builder.Write("ihc", increaseHC);
            builder.Write("ir", increaseReward);
            builder.Write("ifc", increaseFreeCoins);
            builder.Write("it", increaseTables);
        }

        public override void Deserialize(Parser parser)
        {
            id = parser.ReadInt16("id");
            key = parser.ReadString("key", false);
            name = parser.ReadString("n", false);
            level = parser.ReadInt16("l");
            increaseSC = parser.ReadInt16("isc");
            increaseHC = parser.ReadInt16("ihc");
            increaseReward = parser.ReadInt16("ir");
            increaseFreeCoins = parser.ReadInt16("ifc");
            increaseTables = parser.ReadInt16("it");
        }
    }
}
