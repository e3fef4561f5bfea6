using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Locations
{
    /// <summary>
    /// Where the user's IP address places them (User.location).
    /// </summary>
    [Serializable]
    public class GeoLocation : Serializable
    {
        private string country;

        public GeoLocation()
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
