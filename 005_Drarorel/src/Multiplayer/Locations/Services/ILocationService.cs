using System;
using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;

namespace Drarorel.Multiplayer.Locations.Services
{
    /// <summary>
    /// Also poolable and disposable, so instances may be reused and must be released.
    /// </summary>
    public interface ILocationService : IDisposable, IService, IPoolable
    {
        /// <summary>
        /// Retrieves the geo-location info for the IP address specified.
        /// </summary>
        /// <param name="ip">IP address in the xxx.xxx.xxx.xxx format.</param>
        /// <param name="flags">The flags applicable for the current query.</param>
        /// <returns>The retrieved geo-location info.</returns>
        GeoLocation Find(string ip, LocationFlags flags = LocationFlags.None);

        /// <summary>
        /// Retrieves the geo-location info for the IP address specified.
        /// </summary>
        /// <param name="ip">IP address in the xxx.xxx.xxx.xxx format.</param>
        /// <returns>The retrieved country info.</returns>
        GeoCountry FindCountry(string ip);

        /// <summary>
        /// Returns a common list of known countries from the GeoIP database.
        /// </summary>
        /// <param name="isoFilter">Whether to include the countries w/o the ISO ID.</param>
        /// <returns>The collection of countries.</returns>
        Collection<Country> GetCountries(bool isoFilter = false);
    }
}
