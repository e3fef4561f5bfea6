/*
 * Describes one minigame: its ID, key, type, display name, two entry costs and a configuration
 * table. All of these are read-only from outside, so Deserialize is the only way to fill them.
 * Serialize writes the same seven keys that Deserialize reads, with no version checks, so both
 * methods must change together when a field is added.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Content
{
    [System.Serializable]
    public class Minigame : Serializable, IEntity<short>
    {
        private short id;
        private string key;
        private MinigameTypes type;
        private string name;
        private int entryStars;
        private int entryHC;
        private Collections.CustomTable configuration;

        public short ID { get { return id; } }
        public string Key { get { return key; } }
        public MinigameTypes Type { get { return type; } }
        public string Name { get { return name; } }
        public int EntryStars { get { return entryStars; } }
        public int EntryHC { get { return entryHC; } }
        public Collections.CustomTable Configuration { get { return configuration; } }

        /// <summary>
        /// Leaves every field at its default (0 or null) until Deserialize runs.
        /// </summary>
        public Minigame() { }

        #region Serialization
        public override void Deserialize(Parser parser)
        {
            id = parser.ReadInt16("id");
            key = parser.ReadString("k", false);
            type = (MinigameTypes)parser.ReadEnum(typeof(MinigameTypes), "t");
            name = parser.ReadString("n", false);
            entryStars = parser.ReadInt32("est");
            entryHC = parser.ReadInt32("ehc");
            configuration = parser.ReadTable("c", null);
        }

        /// <summary>
        /// Writes the fields in the same order Deserialize reads them. Unlike ChatMessage there is
        /// no version gate, so every version gets all seven keys.
        /// </summary>
        public override void Serialize(Builder builder)
        {
            builder.Write("id", id);
            builder.Write("k", key);
            builder.Write("t", type);
            builder.Write("n", name);
            builder.Write("est", entryStars);
            builder.Write("ehc", entryHC);
            builder.Write("c", configuration);
        }
        #endregion
    }
}
