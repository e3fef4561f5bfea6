/*
 * A mutable pair of country code and name, both serialized as strings under the keys alpha3 and
 * name.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Locations
{
    /// <summary>
    /// A country of the server's country list (Application.GetCountries).
    /// </summary>
    [Serializable]
    public class Country : Serializable
    {
        private string alpha3;
        private string name;

        public Country()
        {
        }

        /// <summary>
        /// ISO 3166 alpha-3 code.
        /// </summary>
        public string Alpha3
        {
            get { return alpha3; }
            set { alpha3 = value; }
        }

        /// <summary>
        /// Display name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// These key names and those in Deserialize form the wire format, so both must change
        /// together.
        /// </summary>
        public override void Serialize(Builder builder)
        {
            builder.Write("alpha3", alpha3);
            builder.Write("name", name);
        }

        public override void Deserialize(Parser parser)
        {
            // Both strings are read with false as the extra argument, as PayableProductPrice reads
            // its country.
            alpha3 = parser.ReadString("alpha3", false);
            name = parser.ReadString("name", false);
        }
    }
}
