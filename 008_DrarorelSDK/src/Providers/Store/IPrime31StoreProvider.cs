namespace Drarorel.Multiplayer.Providers.Models
{
    /// <summary>
    /// The store provider over the Prime31 billing plugins, looked up for
    /// <see cref="StoreProviderImplementationTypes.Prime31"/>.
    /// </summary>
    public interface IPrime31StoreProvider : IStoreProvider
    {
    }
}
