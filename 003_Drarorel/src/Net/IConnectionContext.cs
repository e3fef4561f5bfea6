/*
 * One connection identified by an int handle, carrying its session and sending versioned
 * ServiceResponse objects.
 */
using Drarorel.Principal;
using Drarorel.Runtime.Services;

namespace Drarorel.Net
{
    public interface IConnectionContext
    {
        bool IsConnected { get; }
        int Handle { get; }
        ISession Session { get; set; }
        void Close();
        void Send(int version, ServiceResponse response);
    }
}
