using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Locations
{
    /// <summary>
    /// The home the user chose (User.location_home); it takes precedence over the geo-location.
    /// </summary>
    [Serializable]
    public class HomeLocation : Serializable
    {
        private string country;

        public HomeLocation()
        {
        }

        /// <summary>
        /// ISO 3166 alpha-3 code of the country.
        /// </summary>
        public string Country
        {
            get { return country; }
            set { country = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("country", country);
        }

        public override void Deserialize(Parser parser)
        {
            country = parser.ReadString("country", false);
        }
    }
}
