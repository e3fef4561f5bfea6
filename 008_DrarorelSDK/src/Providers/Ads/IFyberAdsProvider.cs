namespace Drarorel.Multiplayer.Providers.Models
{
    /// <summary>
    /// The video ads provider, looked up for <see cref="AdsProviderImplementationTypes.Fyber"/>.
    /// </summary>
    public interface IFyberAdsProvider : IAdsProvider
    {
    }
}
