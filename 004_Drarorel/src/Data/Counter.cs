using System;
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel
{
    /// <summary>
    /// A named count with the counts it is made of, e.g. users online in all, per domain.
    /// </summary>
    [Serializable]
    public sealed class Counter : Serializable
    {
        private string name;
        private long value;
        private Collection<Counter> items;

        public Counter() { }

        public string Name { get { return name; } }
        public long Value { get { return value; } }
        public Collection<Counter> Items { get { return items; } }

        public override void Serialize(Builder builder)
        {
            builder.Write("name", name);
            builder.Write("value", value);
            builder.WriteCollection("items", items);
        }

        public override void Deserialize(Parser parser)
        {
            name = parser.ReadString("name");
            value = parser.ReadInt64("value");
            items = parser.ReadCollection<Counter>("items");
        }
    }
}
