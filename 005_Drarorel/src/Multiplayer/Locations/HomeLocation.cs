using System;

namespace Drarorel.Multiplayer.Locations
{
    /// <summary>
    /// The home the user chose (User.location_home); it takes precedence over the geo-location. Its country is written as GeoCountry writes it.
    /// </summary>
    [Serializable]
    public class HomeLocation : GeoCountry
    {
    }
}
