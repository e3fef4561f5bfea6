/*
 * Registers the communication services in the application context and picks a communicator for a
 * server or URL. GetForServer and GetForUrl resolve one of the three communicator interfaces
 * registered in OnPrepare through Runtime.InstanceProvider. They test the address for HTTPS first,
 * then HTTP, and fall back to TCP. Only GetForServer initialises the communicator it returns.
 */
using System;

using Drarorel.Framework.Net;
using Drarorel.Framework.Net.Sockets;
using Drarorel.Net.Http;
using Drarorel.Runtime.Services;

namespace Drarorel.Communication.Basic
{
    public class CommunicatorProvider : Framework.Core.Communication.ICommunicatorProvider
    {
        static public void Foo()
        { }

        public CommunicatorProvider()
        {
        }

        public static void OnPrepare(Runtime.ApplicationContext context)
        {
            // The provider and the service invoker use LocatorMode.SingleInstance, the three
            // communicator wrappers use LocatorMode.Default, and TcpListenerArgs uses
            // LocatorMode.Factory.
            context.RegisterInstance<Net.ICommunicationProvider, Net.Communication.ClientCommunicationProvider>(Runtime.LocatorMode.SingleInstance, null);

            context.RegisterInstance<IHttpCommunicator, TcpClientWrap>(Runtime.LocatorMode.Default, null);
            context.RegisterInstance<IHttpsCommunicator, SecureTcpClientWrap>(Runtime.LocatorMode.Default, null);
            context.RegisterInstance<ITcpCommunicator, AsyncTcpClientWrap>(Runtime.LocatorMode.Default, null);
            context.RegisterInstance<TcpListenerArgs>(Runtime.LocatorMode.Factory, null, null);

            context.RegisterInstance<Framework.Core.Runtime.Services.IServiceInvoker, Runtime.Services.ServiceInvoker>(Runtime.LocatorMode.SingleInstance, null);
        }
        
        /// <summary>
        /// Chooses between HTTPS, HTTP and TCP communicators by the server URI, and binds state
        /// changes to the server.
        /// </summary>
        public ICommunicator GetForServer(IServer server)
        {
            ICommunicator communicator;
            // The HTTPS test runs first, so an address that passes both tests gets the secure
            // communicator; an address that passes neither is treated as TCP.
            if (ConnectionManager.IsHttps(server.Uri))
            {
                communicator = Runtime.InstanceProvider.Get<IHttpsCommunicator>();
            }
            else if (ConnectionManager.IsHttp(server.Uri))
            {
                communicator = Runtime.InstanceProvider.Get<IHttpCommunicator>();
            }
            else
            {
                communicator = Runtime.InstanceProvider.Get<ITcpCommunicator>();
            }
            // new Uri parses the server address, so a malformed address throws here after a
            // communicator has already been resolved.
            communicator.Init(new Uri(server.Uri), server.TypeID, new Communicator.ConnectionStateChangedDlg(server.OnConnectionStateChanged));

            return communicator;
        }

        public ICommunicator GetForUrl(string url)
        {
            // Uses the same selection as GetForServer, but the communicator comes back without
            // Init, so it has no URI and no state callback attached.
            ICommunicator communicator;
            if (ConnectionManager.IsHttps(url))
            {
                communicator = Runtime.InstanceProvider.Get<IHttpsCommunicator>();
            }
            else if (ConnectionManager.IsHttp(url))
            {
                communicator = Runtime.InstanceProvider.Get<IHttpCommunicator>();
            }
            else
            {
                communicator = Runtime.InstanceProvider.Get<ITcpCommunicator>();
            }

            return communicator;
        }
    }
}
