/*
 * Describes one server endpoint (URL, type, protocol version, content format, connection type) and
 * owns at most one communicator for it. The communicator comes lazily from ConnectionManager.Pop
 * on the first GetConnection and goes back through ConnectionManager.Push on CloseConnection.
 * syncRoot guards both of these and the state query. State-change notifications are forwarded to
 * the handler given at construction.
 */
using System.Threading;
using Drarorel.Framework.Net;
using Drarorel.Principal;
using Drarorel.Runtime.Services;

namespace Drarorel.Net.Servers.Endpoint
{
  public abstract class GwEndpoint : IServer
  {
    protected static int sCtr;
    protected int id;
    private byte serverType;
    protected string url;
    protected int protocolVersion;
    protected ContentFormat contentFormat;
    protected ConnectionType connectionType;
    protected ICommunicator connection;
    internal Communicator.ConnectionStateChangedDlg connectionStateChangedHandler;
    //Lock to protect connections
    private object syncRoot = new object();

    public GwEndpoint(byte serverType, string url, int protocolVersion, ContentFormat contentFormat, ConnectionType connectionType, Communicator.ConnectionStateChangedDlg onConnectionStateChangedHandler)
    {
      // Interlocked.Increment on the shared static counter gives each instance a distinct ID (1,
      // 2, 3 and so on), even when endpoints are created on several threads.
      this.id = Interlocked.Increment(ref sCtr);
      this.serverType = serverType;
      this.url = url;
      this.protocolVersion = protocolVersion;
      this.contentFormat = contentFormat;
      this.connectionType = connectionType;
      this.connectionStateChangedHandler = onConnectionStateChangedHandler;
    }

    public int ID { get { return id; } }

    public string Uri { get { return url; } }

    public ContentFormat ContentFormat { get { return contentFormat; } }

    public ConnectionType ConnectionType { get { return connectionType; } }

    public string SecuredUri { get { return url; } }

    public byte TypeID { get { return serverType; } }

    public long CommunicatorID
    {
      get
      {
        // Passing false reads the connection without creating one, so an endpoint with no
        // connection reports -1.
        ICommunicator connection = GetConnection(false);
        return connection == null ? -1L : connection.ID;
      }
    }

    public ICommunicator GetConnection(bool create = true)
    {
      // With create false and no connection, the expression assigns null back and returns null,
      // leaving the field unchanged.
      lock (syncRoot)
        return connection ?? (connection = create ? Drarorel.Net.Http.ConnectionManager.Pop(this) : null);
    }

    public ConnectionState GetConnectionState()
    {
      lock (syncRoot)
        return connection == null ? ConnectionState.Disconnected : connection.ConnectionState;
    }

    public virtual void CloseConnection()
    {
      lock (syncRoot)
      {
        Drarorel.Net.Http.ConnectionManager.Push(this, connection);
        connection = null;
      }
    }

    public void OnConnectionStateChanged(long communicatorID, ConnectionState oldState, ConnectionState newState)
    {
      if (connectionStateChangedHandler != null)
        connectionStateChangedHandler(communicatorID, oldState, newState);
    }
  }
}
