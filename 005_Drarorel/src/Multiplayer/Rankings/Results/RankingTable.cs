/*
 * A ranking page: the entries returned, the total count across the whole ranking, the owner's own
 * entry, and the time the table was built. Entries and the owner can be any serializable type with
 * a parameterless constructor.
 */
using System;
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rankings.Results
{
    [Serializable]
    public class RankingTable<TRank> : Serializable
        where TRank : ISerializable, new()
    {
        protected DateTime modified;
        protected int count;
        protected Collection<TRank> items;

        protected TRank owner;

        public RankingTable()
        {
        }

        public RankingTable(Collection<TRank> items, int totalCount, TRank owner)
        {
            // Stamps the build time in UTC; Deserialize overwrites it with the stored time.
            modified = DateTime.UtcNow;
            // totalCount is kept apart from items, so Count can exceed the number of items
            // returned. For example, a total of 250 can come with 10 items.
            count = totalCount;

            this.items = items;
            this.owner = owner;
        }

        public DateTime Modified
        {
            get { return modified; }
        }

        public int Count
        {
            get { return count; }
        }

        public Collection<TRank> Items
        {
            get { return items; }
        }

        public TRank Owner
        {
            get { return owner; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("modified", modified);
            builder.Write("count", Count);

            builder.WriteArray("items", items);
            builder.Write("owner", owner);
        }

        public override void Deserialize(Parser parser)
        {
            modified = parser.ReadDateTime("modified");
            count = parser.ReadInt32("count");

            items = new Collection<TRank>(parser.ReadCollection<TRank>("items"));
            owner = parser.Read<TRank>("owner");
        }
    }
}
