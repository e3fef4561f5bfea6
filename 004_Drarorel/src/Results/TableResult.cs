/*
 * Result types whose payload is a key/value table: one fixed to DefaultErrorTypes and one generic
 * over the error enum, with the same body. Each passes itself as TResult, so the inherited
 * GetFactory caches and returns instances of that exact class. Serialization writes the base error
 * first, then the table, and reads them back in the same order.
 */
namespace Drarorel.Results
{
    using System;

    using Drarorel.Collections;
    using Drarorel.Serialization;

    #region TableResult<TKey, TValue>    
    /// <summary>
    /// Shortcut over DefaultErrorTypes; its factory type argument is this same
    /// TableResult, so GetFactory builds this class.
    /// </summary>
    [Serializable]
    public class TableResult<TKey, TValue> : Result<TableResult<TKey, TValue>, DefaultErrorTypes>
    {
        protected Table<TKey, TValue> table;

        public TableResult() { }
        /// <summary>
        /// Keeps the given table reference; the error stays unset.
        /// </summary>
        public TableResult(Table<TKey, TValue> entities) : base()
        { table = entities; }

        public Table<TKey, TValue> Table
        { get { return table; } }

        #region ISerializable
        public override void Serialize(Builder builder)
        {
            base.Serialize(builder);
            builder.WriteTable("table", table);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);
            // ReadTable gets a fresh empty table as its default, and the as-cast yields null if
            // the returned object is some other table type.
            table = parser.ReadTable("table", new Table<TKey, TValue>()) as Table<TKey, TValue>;
        }
        #endregion
    }
    #endregion

    #region TableResult<TKey, TValue, TErrorEnum>
    [Serializable]
    public class TableResult<TKey, TValue, TErrorEnum> : Result<TableResult<TKey, TValue, TErrorEnum>, TErrorEnum>
        where TErrorEnum : IConvertible, IFormattable, IComparable
    {
        protected Table<TKey, TValue> table;

        public TableResult() { }
        public TableResult(Table<TKey, TValue> entities) : base()
        { table = entities; }

        public Table<TKey, TValue> Table
        { get { return table; } }

        #region ISerializable
        public override void Serialize(Builder builder)
        {
            base.Serialize(builder);
            builder.WriteTable("table", table);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);
            table = parser.ReadTable("table", new Table<TKey, TValue>()) as Table<TKey, TValue>;
        }
        #endregion
    }
    #endregion
}
