/*
 * Contract for a handler of one incoming request. LoadRequest fills it from a creation time, a
 * BinaryStream and an opaque context object. After that, its Uri, headers, client address, user
 * agent and security flags can be read. SetError records a ServiceErrorType with an optional
 * message, exception and code.
 */
using Drarorel.Collections;
using Drarorel.Runtime.Services;
using System;

namespace Drarorel.Net.Handlers
{
    public interface IHandler
    {
        object Context { get; }
        DateTime CreateTime { get; }

        void Dispose();

        string IpAddress { get; }
        bool IsLocal { get; }
        bool IsSecured { get; }
        bool IsSSL { get; }
        DateTime LoadTime { get; }

        HeaderTable RequestHeaders { get; }
        void Reset();
        HeaderTable ResponseHeaders { get; }

        void SetError(ServiceErrorType type, string message = null, Exception e = null, int code = 0);

        string this[string key] { get; }
        string ToString();
        string ToString(bool include);
        Uri Uri { get; }

        string UserAgent { get; }

        bool Disposed { get; }

        void LoadRequest(DateTime createTime, BinaryStream stream, object context);
    }
}
