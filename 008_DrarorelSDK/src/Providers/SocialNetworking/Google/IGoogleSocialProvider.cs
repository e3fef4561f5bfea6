namespace Drarorel.Multiplayer.Providers.Models
{
    using Drarorel.Providers;

    /// <summary>
    /// Google social login provider, looked up for the Google network.
    /// </summary>
    public interface IGoogleSocialProvider : ISocialProvider, IProvider
    {
    }
}
