/*
 * QueueEntry is a queued request: a URI, a header table, a binary payload and a hash. Constructors
 * that take a ServiceRequest serialize it to bytes at once, using the header table's Version. Its
 * wire layout depends on the builder or parser version: from 35000 up it includes the hash, and
 * below that it carries an explicit version field instead. Serialize and Deserialize must keep the
 * same key order in both layouts.
 */
using Drarorel.Collections;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;

namespace Drarorel
{
  public class QueueEntry : Serializable
  {
    protected long hash;
    protected string uri;
    protected HeaderTable headers;
    protected byte[] data;

    public QueueEntry() { }
    public QueueEntry( HeaderTable headers, ServiceRequest request, long hash = 0 )
    {
      this.headers = headers;
      // headers must be non-null, because its Version selects the binary format; the request is
      // captured as bytes at this point.
      this.data = Serializer.ToBinary( request, headers.Version );
      this.hash = hash;
    }
    public QueueEntry( string uri, HeaderTable headers, byte[] data, long hash = 0 )
    {
      this.uri = uri;
      this.headers = headers;
      this.data = data;
      this.hash = hash;
    }
    public QueueEntry( string uri, HeaderTable headers, ServiceRequest request, long hash = 0 )
    {
      this.uri = uri;
      this.headers = headers;
      this.data = Serializer.ToBinary( request, headers.Version );
      this.hash = hash;
    }

    public string Uri
    {
      get { return this.uri; }
      set { this.uri = value; }
    }
    public HeaderTable Headers
    {
      get { return this.headers; }
      set { this.headers = value; }
    }
    public byte[] Data
    {
      get { return this.data; }
    }

    #region Destructor
    ~QueueEntry()
    {
      this.uri = null;
      this.headers = null;
      this.data = null;
    }
    #endregion
    #region Overrides
    public override void Serialize( Builder builder )
    {
      // In the 35000+ layout the hash leads and no separate version field is written.
      if( builder.Version >= 35000 )
      {
        builder.Write( "hash", this.hash );
        builder.Write( "uri", this.uri );
        builder.Write<string, string>( "headers", this.headers );
        builder.Write( "data", this.data, false );
      }
      else
      {
        builder.Write( "uri", this.uri );
        builder.Write<string, string>( "headers", this.headers );
        // Older readers get the header table's version, or the builder's own version when there
        // are no headers.
        builder.Write( "version", headers == null ? builder.Version : this.headers.Version );
        // A null payload is written as empty bytes in the older layout.
        builder.Write( "data", this.data ?? BinaryStream.EmptyBytes, false );
      }
    }
    public override void Deserialize( Parser parser )
    {
      if( parser.Version >= 35000 )
      {
        this.hash = parser.ReadInt64( "hash" );
        this.uri = parser.ReadString( "uri" );
        // The table is read into a fresh HeaderTable; the as-cast yields null if the table
        // returned is not a HeaderTable.
        this.headers = parser.ReadTable<string, string>( "headers", new HeaderTable() ) as HeaderTable;
        this.data = parser.ReadBytes( "data" );
      }
      else
      {
        this.uri = parser.ReadString( "uri" );
        this.headers = parser.ReadTable<string, string>( "headers", new HeaderTable() ) as HeaderTable;
        // The stored version is read only to move past it. In this layout hash stays 0.
        parser.ReadInt32( "version" );
        this.data = parser.ReadBytes( "data" );
      }
    }
    #endregion
  }
}
