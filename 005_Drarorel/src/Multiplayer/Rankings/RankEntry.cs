/*
 * One row of a ranking: its position, a long key and a comparable value of type T, with a settable
 * property for each.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rankings
{
    public class RankEntry<T> : Serializable, IRankEntry  
        where T : IComparable, IConvertible, IFormattable
    {
        private int position;
        private long key;
        private T value;

        public RankEntry()
        {
        }

        public RankEntry(int position, long key, T value)
        {
            this.position = position;
            this.value = value;
            this.key = key;
        }

        public int Position
        {
            get { return position; }
            set { position = value; }
        }

        public long Key
        {
            get { return key; }
            set { key = value; }
        }

        public T Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Position is written under "position" and key under "key"; Deserialize reads back the
        /// same two keys.
        /// </summary>
        public override void Serialize(Builder builder)
        {
            builder.Write("position", position);
            builder.Write("key", key);
        }

        public override void Deserialize(Parser parser)
        {
            position = parser.ReadInt32("position");
            key = parser.ReadInt64("key");
        }
    }
}
