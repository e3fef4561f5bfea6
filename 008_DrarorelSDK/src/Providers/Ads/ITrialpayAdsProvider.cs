namespace Drarorel.Multiplayer.Providers.Models
{
    /// <summary>
    /// The offer-wall ads provider, looked up for <see cref="AdsProviderImplementationTypes.Trialpay"/>.
    /// </summary>
    public interface ITrialpayAdsProvider : IAdsProvider
    {
    }
}
