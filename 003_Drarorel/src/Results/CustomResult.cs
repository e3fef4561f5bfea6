/*
 * Result carrying a CustomTable, a CustomList or both, with DefaultErrorTypes errors kept by the
 * base class. Serialize writes the base error first, then table and items converted to Unknown,
 * and Deserialize reads them back in that order.
 */
using Drarorel.Collections;
using Drarorel.Serialization;

using System;

// ReSharper disable once CheckNamespace
namespace Drarorel.Results
{
    [Serializable]
    public class CustomResult : Result<CustomResult, DefaultErrorTypes>
    {
        private CustomTable table;
        private CustomList items;

        public CustomResult() { }

        public CustomResult(CustomTable table)
        {
            this.table = table;
        }

        public CustomResult(CustomList items)
        {
            this.items = items;
        }

        public CustomResult(bool error, CustomTable data)
        {
            // True attaches a plain Error; false leaves no error.
            this.error = error ? new ResultError<DefaultErrorTypes>(DefaultErrorTypes.Error) : null;
            this.table = data;
        }
        
        public CustomTable Table { get { return this.table; } }

        /// <summary>
        /// Gives null when no table is held.
        /// </summary>
        public Object this[string key] { get { return this.table != null ? this.table[key] : null; } }

        public CustomList Items { get { return this.items; } }

        /// <summary>
        /// Gives null when no list is held or the index is past the end; e.g. 3 items and index 3
        /// give null.
        /// </summary>
        public Object this[int index] { get { return this.items != null && this.items.Count - 1 >= index ? this.items[index] : null; } }

        public override void Serialize(Builder builder)
        {
            base.Serialize(builder);
            builder.Write("table", CustomTable.ToUnknown(this.table, false));
            // A null list is written as Unknown.Empty.
            builder.Write("items", this.items != null ? this.items.ToUnknown() : Unknown.Empty);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);
            this.table = CustomTable.Parse(parser.ReadUnknown("table"));
            this.items = CustomList.Parse(parser.ReadUnknown("items"));
        }
    }
}
