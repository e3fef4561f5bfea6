using System;

namespace Drarorel.Multiplayer.Locations
{
    /// <summary>
    /// Where the user's IP address places them (User.location). Its country is written as GeoCountry writes it.
    /// </summary>
    [Serializable]
    public class GeoLocation : GeoCountry
    {
    }
}
