using System;
using System.Net;
using System.Net.Sockets;
using Drarorel.Communication;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Net.Http;
using Drarorel.Net.Servers.Endpoint;
using Drarorel.Runtime.Services;
using Drarorel.Utilities;
using Drarorel.Core;
using Drarorel.Framework;
using Drarorel.Framework.Net;

namespace Drarorel.Net.Servers
{
  /// <summary>
  /// Zákaznický server.
  /// </summary>
  public class Server : IGwServer
  {
    /// <summary>
    /// Akce, ktera se provede v ramci tracingu pri problemu s prenosem. Pri vyplneni metody je
    /// mozne porovnat, jaky byl prenos technologii socket a pres http.
    /// </summary>
    public static Action<ConnectivityIssueItem> tracingFallbackAction;

    /// <summary>URL záložního serveru pro tracing (Diagnostics)</summary>
    public static string tracingFallbackUrl = "http://t.tracing.example/ft.ashx?d=";

    /// <summary>Zda je zapnutý záložní tracing pro problemy se serverem</summary>
    public static bool tracingFallbackEnabled = false;

    /// <summary>
    /// Current user connection status to the server
    /// </summary>
    internal ConnectionStatus connectionStatus;

    /// <summary>The service endpoint</summary>
    internal GwServiceEndpoint serviceEndpoint;

    /// <summary>The comet endpoint</summary>
    internal GwCometEndpoint cometEndpoint;

    /// <summary>
    /// Empty constructor - used because of XML serialization
    /// </summary>
    public Server()
    { }

    /// <summary>
    /// Gets the current application server used for communication
    /// </summary>
    public static IServer Channel
    {
      get { return ContextContainer.CommunicatorSettings.CurrentServer; }
    }

    /// <summary>
    /// Gets the current application event server used for communication
    /// </summary>
    public static IServer Event
    {
      get { return ContextContainer.CommunicatorSettings.EventServer; }
    }

    public bool IsOnline()
    {
      // Online needs a connected, error-free service connection, plus the same for the comet
      // connection when one is set. Each GetConnection() call may pop a connection if none is
      // held.
      return serviceEndpoint != null &&
        serviceEndpoint.GetConnection().ConnectionState == ConnectionState.Connected &&
        serviceEndpoint.GetConnection().Error == SocketError.Success &&
        (cometEndpoint == null ||
        (cometEndpoint.GetConnection().ConnectionState == ConnectionState.Connected &&
        cometEndpoint.GetConnection().Error == SocketError.Success));
    }

    public void CloseConnection()
    {
      if (serviceEndpoint != null)
        serviceEndpoint.CloseConnection();

      if (cometEndpoint != null)
        cometEndpoint.CloseConnection();
    }

    public bool UrlEquals(Server server)
    {
      // Compares only the service endpoint URIs; the comparison flag passed is true.
      return StringUtil.IsEquals(server.serviceEndpoint.Uri, serviceEndpoint.Uri, true);
    }

    #region Establishing Connection

    /// <summary>
    /// Starts the process of establishing a connection with the service (req/resp) and comet (long polling)
    /// </summary>
    /// <param name="message">OUTPUT - Error message when should display message box to the user</param>
    /// <param name="log">Should log the process of establishing connection</param>
    /// <param name="changed">OUTPUT - Should be logged the status change or not</param>
    /// <returns>The current status if the connection could not be established</returns>
    internal ConnectionStatus EstablishConnection(out string message, bool log, out bool changed)
    {
      changed = false;
      message = null;
      ConnectionStatus oldStatus = connectionStatus, newStatus = oldStatus;

      #region 1. Establish a connection with the server
      try
      {
        newStatus = Establish();
        // An OfflineForced status makes this return early. newStatus is reset, so the finally
        // block reports no change, and SetConnectionStatus is skipped.
        if (connectionStatus == ConnectionStatus.OfflineForced)
        {
          newStatus = oldStatus;
          return ConnectionStatus.OfflineForced;
        }
      }
      finally
      {
        // This runs even when Establish throws. In that case newStatus still equals oldStatus, so
        // no change is reported.
        if (newStatus != oldStatus)
        {
          changed = true;
          Logger.WriteDebug("ApplicationFramework.EstablishConnectionEnd", "Finished establishing connection to uri " + serviceEndpoint.Uri + "." + Environment.NewLine + "Current status: " + newStatus);
          // Notify that the connection status was changed
          ContextContainer.OnConnectionStatusChanged(oldStatus, newStatus);
        }
      }

      // The stored status is updated only after the change has been reported through
      // ContextContainer. SetConnectionStatus then also notifies ApplicationFrameworkCore.
      SetConnectionStatus(newStatus);

      #endregion

      return connectionStatus;
    }

    private ConnectionStatus Establish()
    {
      #region Cleanup unused connection
      // Reset the error
      if (serviceEndpoint.GetConnection().Error != SocketError.Success)
      {
        // Clear the connection if it already exists
        serviceEndpoint.CloseConnection();
      }
      #endregion
      bool comet;
      ConnectionFallbackData fallbackData, cometFallbackData = null, offlineFallbackData = null;
      DateTime startDateTime = DateTime.UtcNow;

      #region 1.1. Establish a connection with the service
      // The comet flag from the service attempt is overwritten by the comet attempt; only the
      // second value decides StartComet.
      ConnectionStatus result = TryEstablishConnection(serviceEndpoint.GetConnection(), true, out comet, out fallbackData);
      // The connect call may leave fallbackData null, so an empty set is made to keep the later
      // Add calls valid.
      fallbackData = fallbackData ?? new ConnectionFallbackData();
      #endregion

      try
      {
        #region If established connection, try to ping the service
        // The service is pinged only over a connected link. A status other than 200 marks the
        // connection faulted and drops it, so the next attempt starts clean.
        if (result == ConnectionStatus.Online)
        {
          // Ping the service to see if the service communication can be used
          HttpStatusCode statusCode = ServiceUtil.GetServerOKResponse(serviceEndpoint, ContextContainer.GameContext.SessionID, out offlineFallbackData);

          // Reject connection if the server status code response isn't 200 OK
          if (statusCode != HttpStatusCode.OK)
          {
            // Log the error
            serviceEndpoint.GetConnection().Error = SocketError.Fault;
            fallbackData.Add("10", 1);
            fallbackData.Add("70", statusCode.ToString());

            serviceEndpoint.CloseConnection();
            // Cannot establish connection with the service
            return result = ConnectionStatus.Offline;
          }

          #region Skip comet establishing
          if (cometEndpoint != null)
          {
            #region Cleanup unused comet connection
            // Reset the error
            if (cometEndpoint.GetConnection().Error != SocketError.Success)
            {
              // Clear the connection if it already exists
              cometEndpoint.CloseConnection();
            }
            #endregion

            #region 1.2. Establish a connection with the comet
            // If this fails the result becomes Offline even though the service ping succeeded, so
            // a dead comet server makes the whole server offline.
            result = TryEstablishConnection(cometEndpoint.GetConnection(), true, out comet, out cometFallbackData);
            if (result == ConnectionStatus.Online)
            {
              if (comet)
              {
                //Start comet loop and login user
                StartComet();
              }
            }
            else
            {
              // The comet diagnostics are not passed to the tracing action below; it only receives
              // the service fallbackData.
              cometFallbackData = cometFallbackData ?? new ConnectionFallbackData();
              cometFallbackData.Add("11", 4);
            }
            #endregion
          }
          #endregion
        }
        #endregion
      }
      finally
      {
        // The tracing action is called for every failed attempt, including early returns and
        // exceptions, with the time since the start. OfflineForced is left out.
        if (result != ConnectionStatus.Online && result != ConnectionStatus.OfflineForced)
        {
          fallbackData = fallbackData ?? new ConnectionFallbackData();
          if (tracingFallbackAction != null)
          {
            tracingFallbackAction(new ConnectivityIssueItem(ConnectivityIssueType.ConnectError, DateTimeUtil.SubtractNow(startDateTime), fallbackData));
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Starts to try to establish a connection to the provided client. 
    /// 
    /// Pings the connectCommandType context base url to see if the connection is present.
    /// Returns connection status.
    /// </summary>
    /// <param name="client">Client to initiate the connection with</param>
    /// <param name="log">Determinates if should log the operation in the log</param>
    /// <param name="connectionStateChanged">OUTPUT - Connection state was changed</param>
    /// <param name="fallbackData">OUTPUT - Diagnostic data collected while connecting</param>
    /// <returns>ConnectionStatus.Online/ConnectionStatus.Offline</returns>
    private ConnectionStatus TryEstablishConnection(ICommunicator client, bool log, out bool connectionStateChanged, out ConnectionFallbackData fallbackData)
    {
      fallbackData = null;
      connectionStateChanged = false;
      string serverMessage = null;
      // Check if the connection has been already established
      ConnectionState oldState = client.ConnectionState;
      // An already connected client is reported Online with no ping and no change of state.
      if (oldState == ConnectionState.Connected)
        return ConnectionStatus.Online;


      try
      {
        #region Initialize and ping the client url

        // Setup the connection timeout property in ms
        // If there was a faulted connection defined previously - set its timeout instead
        // Call BeginAction before timeout is set, so the ping isn't counted to the application request waiting costs
        ConnectionManager.OnBeginAction(client, CommunicationSection.Instance.TimeoutConnect);

        // Ping client url to see if it's responding
        ConnectionState connectionState = client.Connect(out serverMessage, out fallbackData);
        // A failed connect disposes the client here, but it stays held by its endpoint until that
        // endpoint's CloseConnection runs.
        if (connectionState != ConnectionState.Connected)
        {
          // Close the connection
          client.Dispose();
        }
        connectionStateChanged = (oldState != connectionState);

        #endregion

        //If the client connection responds, the connection is open
        return connectionState == ConnectionState.Connected
          ? ConnectionStatus.Online
          : ConnectionStatus.Offline;
      }
      catch (SocketException ex)
      {
        // Any exception is turned into Offline after its details are recorded. For socket errors
        // the native and SocketError codes are recorded too.
        fallbackData = fallbackData ?? new ConnectionFallbackData();
        fallbackData.Add("60", ExceptionUtil.ToMessage(ex, false));
        fallbackData.Add("61", client.Error.ToString());
        fallbackData.Add("65", ex.ErrorCode.ToString());
        fallbackData.Add("66", ex.SocketErrorCode.ToString());
        string s2 = "e:" + ex.ErrorCode + ";se:" + ex.SocketErrorCode + ";ce:" + client.Error + ";exMsg:" + ExceptionUtil.ToMessage(ex, false);
        Logger.WriteWarning(ex, "ApplicationFramework.EstablishConnection", serverMessage, null, LogOutputFlags.Log, new CustomLogEventData() { S2 = s2 });
        return ConnectionStatus.Offline;
      }
      catch (Exception ex)
      {
        fallbackData = fallbackData ?? new ConnectionFallbackData();
        fallbackData.Add("60", ExceptionUtil.ToMessage(ex, false));
        fallbackData.Add("61", client.Error.ToString());
        string s2 = "ce:" + client.Error + ";exMsg:" + ExceptionUtil.ToMessage(ex, false);
        Logger.WriteWarning(ex, "ApplicationFramework.EstablishConnection", serverMessage, null, LogOutputFlags.Log, new CustomLogEventData() { S2 = s2 });
        return ConnectionStatus.Offline;
      }
      finally
      {
        // Invoke EndAction back for the ping action 
        ConnectionManager.OnEndAction(client);
      }
    }

    /// <summary>
    /// Starts the COMET for the current and waiting clients
    /// </summary>
    private void StartComet()
    {
      if (cometEndpoint == null)
        return;

      cometEndpoint.StartComet(this);
    }
    #endregion

    /// <summary>
    /// Sets the new connection status and notifies the GatewayService about the change if the new status is different 
    /// from the previous one
    /// </summary>
    /// <param name="status"></param>
    internal void SetConnectionStatus(ConnectionStatus status)
    {
      // Setting the same status again is ignored, so ApplicationFrameworkCore is told only about
      // real changes.
      if (connectionStatus == status)
        return;

      ConnectionStatus previous = connectionStatus;
      connectionStatus = status;
      ApplicationFrameworkCore.ConnectionStatusChanged(previous, connectionStatus);
    }
  }
}
