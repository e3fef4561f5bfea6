/*
 * Describes how many ghost profiles to pair and of which version, plus a table of extra properties
 * from which the seed is taken. The rating bounds are virtual and return 0 here, so any other
 * range has to come from a subclass.
 */
using System;

using Drarorel.Collections;
using Drarorel.Multiplayer;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Ghosts
{
    public class GhostPairingRules : Serializable
    {
        protected int                           count;
        protected byte                          version;
        protected CustomTable                   props;

        public GhostPairingRules()
        {
        }
        public GhostPairingRules(int profilesCount, byte profilesVersion, CustomTable props)
        {
            this.count = profilesCount;
            this.version = profilesVersion;
            // A null table is replaced with an empty one, so for instances built with this
            // constructor Seed can read props without a null check.
            this.props = props ?? new CustomTable();
        }

        public int Count
        {
            get { return count; }
        }
        public byte Version
        {
            get { return version; }
        }
        public CustomTable Props
        {
            get { return props; }
        }

        public virtual long RatingFrom
        {
            get { return 0L; }
        }
        public virtual long RatingTo
        {
            get { return 0L; }
        }
        public virtual long Seed
        {
            // Returns the "seed" entry from props, or 0 when the table has none.
            get { return props.GetInt64("seed", 0L); }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("count", count);
            builder.Write("version", version);
            builder.Write("props", props);
        }
        public override void Deserialize(Parser parser)
        {
            count = parser.ReadInt32("count");
            version = parser.ReadByte("version");
            props = parser.ReadTable("props", null);
        }
    }
}
