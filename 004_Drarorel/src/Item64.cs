/*
 * Defines small name/value records that write themselves through a Builder and read back through a
 * Parser under fixed keys. Most of them write "name" and then "value", and read them back with the
 * matching typed reader, so a value written as long comes back through ReadInt64. Integer64 is the
 * exception: it carries only "value". The value types differ: long, int, string, Unknown, or any
 * ISerializable T that the parser can build. Item64 and Item have orderings: Item64 sorts by its
 * value from largest to smallest, and Item sorts by its string value in ordinal order.
 */
using Drarorel.Serialization;
using System;

namespace Drarorel
{
  #region public sealed class Item64 : Serializable, IComparable<Item64>
  [Serializable]
  public sealed class Item64 : Serializable, IComparable<Item64>
  {
    /// <summary>
    /// Name is read-only from outside; it is set only by the constructor or by Deserialize.
    /// </summary>
    private string name;
    private long value;

    #region Constructors
    /// <summary>
    /// Leaves name null and value 0 until Deserialize fills them in.
    /// </summary>
    public Item64() { }
    public Item64( string name, long value )
    {
      this.name = name;
      this.value = value;
    }
    #endregion
    #region Interface implementation: IComparable<Item64> : ::int CompareTo( Item64 entry )
    /// <summary>
    /// The comparison is reversed: the other entry's value is compared to this one, so sorting
    /// gives descending order. For example, with this=5 and entry=9, 9.CompareTo(5) is 1, so this
    /// entry sorts after entry. A null entry compares as equal (0).
    /// </summary>
    public int CompareTo( Item64 entry )
    {
      return entry == null ? 0 : entry.Value.CompareTo( this.value );
    }
    #endregion

    #region Property: string Name
    public string Name
    {
      get { return this.name; }
    }
    #endregion
    #region Property: long Value
    public long Value
    {
      get { return this.value; }
      set { this.value = value; }
    }
    #endregion

    #region Destructor
    ~Item64() { this.name = null; }
    #endregion

    #region Serializable overrides
    public override void Serialize( Builder builder )
    {
      builder.Write( "name", this.name );
      builder.Write( "value", this.value );
    }
    public override void Deserialize( Parser parser )
    {
      this.name = parser.ReadString( "name" );
      // Reads the field back as Int64, matching the long written in Serialize.
      this.value = parser.ReadInt64( "value" );
    }
    #endregion
  }
  #endregion

  #region public sealed class Item32 : Serializable
  /// <summary>
  /// Serializable name/int entry, e.g. a rank position or a coin placed on a position.
  /// </summary>
  [Serializable]
  public sealed class Item32 : Serializable
  {
    private string name;
    private int value;

    public Item32() { }
    public Item32( string name, int value )
    {
      this.name = name;
      this.value = value;
    }

    public string Name { get { return this.name; } }
    public int Value
    {
      get { return this.value; }
      set { this.value = value; }
    }

    public override void Serialize( Builder builder )
    {
      builder.Write( "name", this.name );
      builder.Write( "value", this.value );
    }
    public override void Deserialize( Parser parser )
    {
      this.name = parser.ReadString( "name" );
      // The value is read as Int32 to match the int write; a mismatched reader here would break
      // the round trip.
      this.value = parser.ReadInt32( "value" );
    }
  }
  #endregion

  #region public sealed class Integer64 : Serializable
  /// <summary>
  /// A single long returned by a service, e.g. a new guest id.
  /// </summary>
  [Serializable]
  public sealed class Integer64 : Serializable
  {
    /// <summary>
    /// Only "value" is written; there is no name key in this layout.
    /// </summary>
    private long value;

    public Integer64() { }
    public Integer64( long value ) { this.value = value; }

    public long Value { get { return this.value; } }

    public override void Serialize( Builder builder )
    {
      builder.Write( "value", this.value );
    }
    public override void Deserialize( Parser parser )
    {
      this.value = parser.ReadInt64( "value" );
    }
  }
  #endregion

  #region public sealed class Item : Serializable, IComparable<Item>
  [Serializable]
  public sealed class Item : Serializable, IComparable<Item>
  {
    private string name;
    private string value;

    #region Constructors
    public Item() { }
    public Item( string name, string value )
    {
      this.name = name;
      this.value = value;
    }
    /// <summary>
    /// Strings pass through unchanged, null stays null, and any other object is stored as its
    /// ToString text. For example, a boxed 42 becomes "42".
    /// </summary>
    public Item( string name, object value )
      : this( name, value is string ? ( string )value : value == null ? null : value.ToString() )
    { }
    #endregion
    #region Interface implementation: IComparable<Item> : ::int CompareTo( Item entry )
    public int CompareTo( Item entry )
    {
      // Orders by the string value in ordinal (char code) order, so "B" (66) sorts before "a"
      // (97). Under CompareOrdinal a null value sorts before any string. A null entry counts as
      // equal.
      return entry == null ? 0 : string.CompareOrdinal( this.value, entry.Value );
    }
    #endregion

    #region Property: string Name
    public string Name
    {
      get { return this.name; }
    }
    #endregion
    #region Property: string Value
    public string Value
    {
      get { return this.value; }
      set { this.value = value; }
    }
    #endregion

    #region Destructor
    ~Item()
    {
      this.name = null;
      this.value = null;
    }
    #endregion

    #region Serializable overrides
    public override void Serialize( Builder builder )
    {
      builder.Write( "name", this.name );
      builder.Write( "value", this.value );
    }
    public override void Deserialize( Parser parser )
    {
      this.name = parser.ReadString( "name" );
      this.value = parser.ReadString( "value" );
    }
    #endregion
  }
  #endregion

  #region public sealed class UnknownItem : Serializable
  [Serializable]
  public sealed class UnknownItem : Serializable
  {
    private string name;
    private Unknown value;

    #region Constructors
    public UnknownItem() { }
    public UnknownItem( string name, Unknown value )
    {
      this.name = name;
      this.value = value;
    }
    /// <summary>
    /// Any non-null object is wrapped as an Unknown holding its ToString text; a null object gives
    /// an Unknown built from null.
    /// </summary>
    public UnknownItem( string name, object value ) : this( name, new Unknown( value == null ? null : value.ToString() ) ) { }
    #endregion
    #region Delegate method: static int CompareName( UnknownItem item1, UnknownItem item2 )
    /// <summary>
    /// Has the Comparison&lt;UnknownItem&gt; shape, so it can be passed to List.Sort. It orders
    /// items by name in ordinal order and reads both items' fields directly, so both arguments must
    /// be non-null.
    /// </summary>
    public static int CompareName( UnknownItem item1, UnknownItem item2 )
    {
      return string.CompareOrdinal( item1.name, item2.name );
    }
    #endregion

    #region Property: string Name
    public string Name
    {
      get { return this.name; }
    }
    #endregion
    #region Property: Unknown Value
    public Unknown Value
    {
      get { return this.value; }
      set { this.value = value; }
    }
    #endregion

    #region Serializable overrides
    public override void Serialize( Builder builder )
    {
      builder.Write( "name", this.name );
      builder.Write( "value", this.value );
    }
    public override void Deserialize( Parser parser )
    {
      this.name = parser.ReadString( "name" );
      this.value = parser.ReadUnknown( "value" );
    }
    #endregion
  }
  #endregion

  #region public sealed class Item<T> : Serializable
  /// <summary>
  /// T must be ISerializable with a parameterless constructor so that parser.Read&lt;T&gt; can
  /// create and fill the value.
  /// </summary>
  public sealed class Item<T> : Serializable where T : ISerializable, new()
  {
    private string name;
    private T value;

    #region Constructors
    public Item() { }
    public Item( string name, T value )
    {
      this.name = name;
      this.value = value;
    }
    #endregion
    #region ::int CompareTo( Item64 entry )
    public int CompareTo( Item64 entry )
    {
      return entry == null ? 0 : entry.Value.CompareTo( this.value );
    }
    #endregion

    #region Property: string Name
    public string Name
    {
      get { return this.name; }
    }
    #endregion
    #region Property: T Value
    public T Value
    {
      get { return this.value; }
      set { this.value = value; }
    }
    #endregion

    #region Serializable overrides
    public override void Serialize( Builder builder )
    {
      builder.Write( "name", this.name );
      builder.Write( "value", this.value );
    }
    public override void Deserialize( Parser parser )
    {
      this.name = parser.ReadString( "name" );
      // Read<T> builds a fresh T and deserializes the nested "value" content into it.
      this.value = parser.Read<T>( "value" );
    }
    #endregion
  }
  #endregion
}
