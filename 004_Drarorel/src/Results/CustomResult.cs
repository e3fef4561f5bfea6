/*
 * CustomResult is a Result whose payload is a keyed CustomTable, an indexed CustomList, or
 * neither. The base class handles the error state. After the base fields, serialization writes
 * both payloads as Unknown values, and Deserialize parses them back in the same order.
 */
using Drarorel.Collections;
using Drarorel.Serialization;
using System;

namespace Drarorel.Results
{
  #region public class CustomResult : Result<CustomResult, DefaultErrorTypes>
  [Serializable]
  public class CustomResult : Result<CustomResult, DefaultErrorTypes>
  {
    private CustomTable table;
    private CustomList items;

    public CustomResult() { }
    public CustomResult( CustomTable table ) { this.table = table; }
    public CustomResult( CustomList items ) { this.items = items; }
    public CustomResult( bool error, CustomTable data )
    {
      // The error flag maps to a default error entry; false leaves no error.
      this.error = error ? new ResultError<DefaultErrorTypes>( DefaultErrorTypes.Default ) : null;
      this.table = data;
    }

    public CustomTable Table
    {
      get { return this.table; }
    }

    public object this[string key]
    {
      // Returns null when no table is present.
      get { return this.table == null ? null : this.table[key]; }
    }

    public CustomList Items
    {
      get { return this.items; }
    }
    public object this[int index]
    {
      // Returns null when there is no list or the index is past the end. For example, with Count
      // 3, index 2 returns items[2] and index 3 returns null.
      get { return this.items == null || this.items.Count-1 < index ? null : this.items[index]; }
    }

    public override void Serialize( Builder builder )
    {
      base.Serialize( builder );
      builder.Write( "table", CustomTable.ToUnknown( this.table ) );
      // A missing list is written as Unknown.Empty; the table goes through CustomTable.ToUnknown.
      builder.Write( "items", this.items == null ? Unknown.Empty : this.items.ToUnknown() );
    }
    public override void Deserialize( Parser parser )
    {
      // Base fields are read first, matching the order in Serialize.
      base.Deserialize( parser );
      this.table = CustomTable.Parse( parser.ReadUnknown( "table" ) );
      this.items = CustomList.Parse( parser.ReadUnknown( "items" ) );
    }
  }
  #endregion
}
