/*
 * Event is a record with an id, a time, a short type code and a payload object. The payload may be
 * an IEventData, an Unknown holding raw serialized content, or null. Serialize writes an Unknown
 * payload as it is, and writes anything else through the IEventData overload. Deserialize reads
 * the scalar fields first and then hands itself and the parser to EventProvider.Parse to rebuild
 * the payload. ParseData turns an Unknown payload into a typed object.
 */
using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Serialization;
using System;

namespace Drarorel.Principal
{
  #region public class Event : Serializable
  public class Event : Serializable
  {
    public const string SERIALIZE_VERSION = "suv";
    protected int eventID;
    protected DateTime time;
    protected short type;
    protected object data;

    #region Construct
    public Event() { }
    public Event( short type, DateTime time, object data )
    {
      this.type = type;
      this.time = time;
      this.data = data;
    }
    public Event( Enum type, DateTime time, object data )
    {
      // The enum's underlying value is converted to short; Convert.ToInt16 throws
      // OverflowException for values outside the short range, such as 40000.
      this.type = Convert.ToInt16( type );
      this.time = time;
      this.data = data;
    }
    public Event( short type, object data )
    {
      this.type = type;
      // Constructors without a time stamp the event with the current UTC time.
      this.time = DateTime.UtcNow;
      this.data = data;
    }
    public Event( Enum type, object data )
    {
      this.type = Convert.ToInt16( type );
      this.time = DateTime.UtcNow;
      this.data = data;
    }
    #endregion

    #region Property: int EventID
    public int EventID
    {
      get { return this.eventID; }
      set { this.eventID = value; }
    }
    #endregion
    #region Property: short Type
    public short Type
    {
      get { return this.type; }
    }
    #endregion
    #region Property: DateTime Time
    public DateTime Time
    {
      get { return this.time; }
    }
    #endregion
    #region Property: IEventData Data
    public IEventData Data
    {
      // Returns null when the payload is not an IEventData, for example when it is still a raw
      // Unknown.
      get { return this.data as IEventData; }
    }
    #endregion
    #region Property: ISerializable DataObject
    public ISerializable DataObject
    {
      get { return this.data as ISerializable; }
    }
    #endregion
    #region Property: Unknown DataUnknown
    public Unknown DataUnknown
    {
      get
      {
        // A null payload gives Unknown.Empty and an Unknown is returned as it is. Any other
        // payload is cast to IEventData and wrapped as its ToString text, so a payload of another
        // type throws InvalidCastException.
        if ( this.data == null ) return Unknown.Empty;
        if ( this.data is Unknown ) return ( Unknown )this.data;
        return new Unknown( ( ( IEventData )this.data ).ToString() );
      }
    }
    #endregion

    #region EventData parser
    public T ParseData<T>( int version, ContentFormat format = ContentFormat.Json ) where T : ISerializable, new()
    {
      // The payload must hold an Unknown. Its text is parsed again into T using the given format
      // (JSON by default) and version.
      return Serializer.From<T>( format, ( ( Unknown )this.data ).ToString(), version );
    }
    #endregion

    #region Serializable overrides
    public override void Serialize( Builder builder )
    {
      builder.Write( "eventID", this.eventID );
      builder.Write( "time", this.time );
      builder.Write( "type", this.type );
      if ( this.data == null )
      {
        // The as-cast types the null as IEventData, so that overload of Write is chosen.
        builder.Write( "data", this.data as IEventData );
      }
      else if ( this.data is Unknown )
      {
        builder.Write( "data", ( Unknown )this.data );
      }
      else
      {
        builder.Write( "data", this.data as IEventData );
      }
    }
    public override void Deserialize( Parser parser )
    {
      this.eventID = parser.ReadInt32( "eventID" );
      this.time = parser.ReadDateTime( "time" );
      this.type = parser.ReadInt16( "type" );
      // Runs after id, time and type are set, so EventProvider.Parse receives an event whose
      // scalar fields are already filled.
      this.data = EventProvider.Parse( this, parser );
    }
    #endregion
  }
  #endregion
}
