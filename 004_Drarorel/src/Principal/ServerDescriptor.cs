/*
 * Describes the endpoints of a server. ServerDescriptor holds at most one TCP and one HTTP
 * ServerEntity. Each ServerEntity has a URL, a ping interval and an optional EventServer with its
 * own URL, timeout and comet id. Serialization nests each entity under its key, and each entity
 * nests its EventServer under "events".
 */
using System;
using System.Collections.Generic;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Principal
{
  #region public class ServerDescriptor : Serializable
  public class ServerDescriptor : Serializable
  {
    #region [ Fields ]
    [Description( "TCP server descriptor." )]
    private ServerEntity tcp;
    [Description( "HTTP server descriptor" )]
    private ServerEntity http;
    #endregion

    #region [ Construct ]
    public ServerDescriptor() { }
    public ServerDescriptor( IEnumerable<ServerEntity> server )
    {
      // A null sequence leaves both the tcp and http entries null.
      if ( server == null ) return;
      foreach ( var item in server )
      {
        // Items are sorted by URL prefix, and the "http" test runs before the "tcp" test. A later
        // item of the same kind replaces an earlier one, and items that pass neither test are
        // ignored.
        if ( StringUtil.StartsWith( item.Url, "http" ) )
        {
          this.http = item;
        }
        else if ( StringUtil.StartsWith( item.Url, "tcp" ) )
        {
          this.tcp = item;
        }
      }
    }
    #endregion

    #region [ Properties ]
    public ServerEntity Tcp
    {
      get { return this.tcp; }
      set { this.tcp = value; }
    }
    public ServerEntity Http
    {
      get { return this.http; }
      set { this.http = value; }
    }
    #endregion

    #region [ ISerializable ]
    public override void Serialize( Builder builder )
    {
      builder.Write( "tcp", tcp );
      builder.Write( "http", http );
    }
    public override void Deserialize( Parser parser )
    {
      this.tcp = parser.Read<ServerEntity>( "tcp" );
      this.http = parser.Read<ServerEntity>( "http" );
    }
    #endregion
  }
  #endregion
  #region public class ServerEntity : Serializable
  [Serializable]
  public class ServerEntity : Serializable
  {
    #region [ Member classes ]
    #region public class EventServer : Serializable
    [Serializable]
    public class EventServer : Serializable
    {
      #region [ Fields ]
      private string url;
      private TimeSpan timeout;
      private string cometID;
      #endregion

      #region [ Construct ]
      public EventServer() { }
      public EventServer( string url, TimeSpan timeout, string cometID )
      {
        this.url = url;
        this.timeout = timeout;
        this.cometID = cometID;
      }
      #endregion

      #region [ Properties ]
      public string Url
      {
        get { return this.url; }
      }
      public TimeSpan Timeout
      {
        get { return this.timeout; }
      }
      public string CometID
      {
        get { return this.cometID; }
      }
      #endregion

      #region ::void Serialize(Builder builder), Deserialize( Parser parser )
      public override void Serialize( Builder builder )
      {
        builder.Write( "url", this.url );
        builder.Write( "timeout", this.timeout );
        // A non-null builder parameter named "cometID" is written in place of the stored id; when
        // the parameter is null, the field value is written.
        builder.Write( "cometID", builder.Param_GetValue<string>( "cometID" ) ?? this.cometID );
      }
      public override void Deserialize( Parser parser )
      {
        this.url = parser.ReadString( "url" );
        this.timeout = parser.ReadTimeSpan( "timeout" );
        this.cometID = parser.ReadString( "cometID" );
      }
      #endregion
    }
    #endregion
    #endregion

    #region [ Fields ]
    protected string url;
    protected TimeSpan ping;
    protected EventServer events;
    #endregion
    #region [ Construct ]
    public ServerEntity() { }
    public ServerEntity( string url, string eventUrl, TimeSpan eventTimeout, string eventCometID = null )
    {
      this.url = url;
      // A zero event timeout means there is no event server: TimeSpan.Zero leaves events null,
      // while 30 seconds creates an EventServer. Ping is fixed at zero here.
      this.events = eventTimeout == TimeSpan.Zero ? null : new EventServer( eventUrl, eventTimeout, eventCometID );
      this.ping = TimeSpan.Zero;
    }
    public ServerEntity( string url, TimeSpan ping )
    {
      this.url = url;
      // This constructor leaves events null.
      this.ping = ping;
    }
    #endregion

    #region [ Properties ]
    public string Url
    {
      get { return this.url; }
    }
    public TimeSpan Ping
    {
      get { return this.ping; }
    }
    public EventServer Events
    {
      get { return this.events; }
    }
    #endregion

    #region ::void Serialize(Builder builder), Deserialize( Parser parser )
    public override void Serialize( Builder builder )
    {
      builder.Write( "url", this.url );
      builder.Write( "ping", this.ping );
      // Events may be null; Deserialize reads it back through Read<EventServer>.
      builder.Write( "events", events );
    }
    public override void Deserialize( Parser parser )
    {
      this.url = parser.ReadString( "url" );
      this.ping = parser.ReadTimeSpan( "ping" );
      this.events = parser.Read<EventServer>( "events" );
    }
    #endregion
  }
  #endregion
}
