/*
 * Two dictionary-backed result types: one fixed to DefaultErrorTypes, one generic over its error
 * enum. Both write the base error and then the table, and read them back in that order.
 */
using System;
using System.Collections.Generic;

using Drarorel.Serialization;

// ReSharper disable once CheckNamespace
namespace Drarorel.Results
{
    /// <summary>
    /// Keyed result with DefaultErrorTypes; its base takes this same TableResult as TResult, so
    /// factories create this type.
    /// </summary>
    [Serializable]
    public class TableResult<TKey, TValue> : Result<TableResult<TKey, TValue>, DefaultErrorTypes>
    {
        protected Dictionary<TKey, TValue> table;

        public TableResult() { }

        public TableResult(Dictionary<TKey, TValue> entities)
        {
            this.table = entities;
        }

        public Dictionary<TKey, TValue> Table { get { return this.table; } }

        public override void Serialize(Builder builder)
        {
            base.Serialize(builder);
            // The base error goes first so Deserialize can read in the same order.
            builder.Write("table", this.table);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);
            this.table = parser.ReadTable<TKey, TValue>("table");
        }
    }

    /// <summary>
    /// Same table result with a caller-chosen error enum; its base takes this type as TResult.
    /// </summary>
    [Serializable]
    public class TableResult<TKey, TValue, TErrorEnum> : Result<TableResult<TKey, TValue, TErrorEnum>, TErrorEnum>
          where TErrorEnum : IConvertible, IFormattable, IComparable
    {
        protected Dictionary<TKey, TValue> table;

        public TableResult() { }

        public TableResult(Dictionary<TKey, TValue> entities)
        {
            this.table = entities;
        }

        public Dictionary<TKey, TValue> Table { get { return this.table; } }

        public override void Serialize(Builder builder)
        {
            base.Serialize(builder);
            builder.Write("table", this.table);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);
            // Reads the base error before the table, matching Serialize.
            this.table = parser.ReadTable<TKey, TValue>("table");
        }
    }
}
