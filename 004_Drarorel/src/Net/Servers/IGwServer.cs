namespace Drarorel.Net.Servers
{
    /// <summary>
    /// A gateway server: a service endpoint with an optional comet endpoint.
    /// </summary>
    public interface IGwServer
    {
    }
}
