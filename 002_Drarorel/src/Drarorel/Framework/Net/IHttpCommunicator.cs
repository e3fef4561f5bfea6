namespace Drarorel.Framework.Net
{
    /// <summary>
    /// A communicator that carries HTTP over a plain socket; CommunicatorProvider picks it for
    /// "http" URLs.
    /// </summary>
    public interface IHttpCommunicator : ICommunicator
    {
    }

    /// <summary>
    /// A communicator that carries HTTP over TLS; CommunicatorProvider picks it for "https" URLs,
    /// and HttpWebResponse reads its reply from the decrypted stream.
    /// </summary>
    public interface IHttpsCommunicator : ICommunicator
    {
    }
}
