/*
 * Message is a value type that bundles an HTTP status code, a header table and a BinaryStream
 * body. Both constructors rewind the stream, so reading always starts at offset 0. Because Message
 * is a struct, copies hold the same BinaryStream reference, and Dispose on one copy passes that
 * shared stream to InstanceUtil.Dispose and clears the headers.
 */
using Drarorel.Collections;
using Drarorel.Utilities;
using System;
using System.Net;
using System.Text;

namespace Drarorel.Net
{
  [Serializable]
  public struct Message : IDisposable
  {
    private readonly HttpStatusCode code;
    private HeaderTable headers;
    private BinaryStream stream;
    /// <summary>
    /// Goes through the BinaryStream constructor with null headers and a null stream, so HasBytes
    /// is false and ToString returns an empty string.
    /// </summary>
    public static readonly Message Empty = new Message( HttpStatusCode.OK, null, null );

    #region Constructor
    public Message( HttpStatusCode code, HeaderTable headers, byte[] bytes, Encoding encoding )
    {
      this.code = code;
      this.headers = headers;
      // The stream is built from the raw bytes and given the encoding for text conversion, then
      // rewound.
      this.stream = new BinaryStream( bytes ) { Encoding = encoding };
      this.stream.SeekToBegin();
    }
    public Message( HttpStatusCode code, HeaderTable headers, BinaryStream stream )
    {
      this.code = code;
      this.headers = headers;
      this.stream = stream;
      // The null check lets a message exist with no body, as Empty does.
      if ( this.stream != null ) this.stream.SeekToBegin();
    }
    #endregion
    #region IDisposable Members : ::void Dispose()
    public void Dispose()
    {
      this.headers = null;
      InstanceUtil.Dispose( ref this.stream );
    }
    #endregion

    #region Property: HttpStatusCode Code
    public HttpStatusCode Code
    {
      get { return this.code; }
    }
    #endregion
    #region Property: HeaderTable Headers
    public HeaderTable Headers
    {
      get { return this.headers; }
    }
    #endregion
    #region Property: BinaryStream Stream
    public BinaryStream Stream
    {
      get { return this.stream; }
      internal set { this.stream = value; }
    }
    #endregion
    #region Property: bool HasBytes
    public bool HasBytes
    {
      // Returns false both when there is no stream and when the stream has zero length.
      get { return this.stream != null && this.stream.Length32 > 0; }
    }
    #endregion

    #region : ::byte[] ToBytes()
    [Obsolete]
    public byte[] ToBytes()
    {
      return this.stream != null ? this.stream.ToArray() : null;
    }
    #endregion
    #region Object overrides : ::string ToString()
    public override string ToString()
    {
      return this.stream == null ? string.Empty : this.stream.ToString();
    }
    #endregion
  }
}
