/*
 * Chooses the request handler to use for a given Uri.
 */
using System;

namespace Drarorel.Net
{
    public interface IHandlerSelector
    {
        Handlers.IHandler GetHandler(Uri uri);
    }
}
