/*
 * Endpoint for the request/response service that adds only a ping interval to the base endpoint's
 * settings and connection handling.
 */
using System;
using Drarorel.Principal;
using Drarorel.Framework.Net;

namespace Drarorel.Net.Servers.Endpoint
{
  internal class GwServiceEndpoint : GwEndpoint
  {
    /// <summary>The ping interval</summary>
    internal TimeSpan ping;

    public GwServiceEndpoint(
      byte serverType,
      string url,
      int protocolVersion,
      ContentFormat contentFormat,
      ConnectionType connectionType,
      TimeSpan ping,
      Drarorel.Framework.Net.Communicator.ConnectionStateChangedDlg onConnectionStateChangedHandler)
      : base(serverType, url, protocolVersion, contentFormat, connectionType, onConnectionStateChangedHandler)
    {
      // The interval is stored as given, and nothing here checks it for zero or negative values.
      this.ping = ping;
    }
  }
}
