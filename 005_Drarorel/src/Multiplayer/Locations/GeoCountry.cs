using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Locations
{
    /// <summary>
    /// The country an IP address belongs to.
    /// </summary>
    [Serializable]
    public class GeoCountry : Serializable
    {
        private string country;

        public GeoCountry()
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
