/*
 * Holds an endpoint that also drives a long-polling Comet. StartComet registers the Comet with the
 * owning server, the timeout and the COMET ID. Closing terminates the Comet before the base class
 * releases the connection.
 */
using System;
using Drarorel.Framework.Net;

namespace Drarorel.Net.Servers.Endpoint
{
  internal class GwCometEndpoint : GwEndpoint
  {
    /// <summary>The timeout</summary>
    internal TimeSpan timeout;
    /// <summary>The COMET ID</summary>
    internal string cometID;
    internal Comet comet;

    public GwCometEndpoint(
      byte serverType, 
      string url, 
      int protocolVersion, 
      ContentFormat contentFormat, 
      Drarorel.Principal.ConnectionType connectionType, 
      TimeSpan timeout, 
      string cometID, 
      Framework.Net.Communicator.ConnectionStateChangedDlg onConnectionStateChangedHandler)
      : base(serverType, url, protocolVersion, contentFormat, connectionType, onConnectionStateChangedHandler)
    {
      this.timeout = timeout;
      this.cometID = cometID;
      this.comet = new Comet();
    }

    public override void CloseConnection()
    {
      // Terminate must run before base.CloseConnection because CommunicatorID reads the current
      // connection. Once the base clears it, CommunicatorID would return -1.
      comet.Terminate("CometEndpointCloseConnection", CommunicatorID);
      base.CloseConnection();
    }

    public void StartComet(Server gwServer)
    {
      comet.Register(gwServer, timeout, cometID);
    }
  }
}
