/*
 * A product that bundles cues: a name, a star level and a list of cue chances, kept in fields and
 * mirrored into the inherited profile. Deserialize reads them from profile after the base runs,
 * and Serialize writes them into profile before calling the base. Specify and Generalize make the
 * same copies on demand.
 */
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Users;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Client.Definitions;

namespace Drarorel.Multiplayer.Products
{
    public class CuePackage : GameProduct, ISpecifiable
    {
        private string name;
        private short starLevel;
        private List<ProductChance> cueChances;

        public CuePackage() { }

        public string Name
        {
            get { return name; }
        }

        public short StarLevel
        {
            get { return starLevel; }
        }

        public List<ProductChance> CueChances
        {
            get { return cueChances; }
        }

        public override void Serialize(Builder builder)
        {
            profile["name"] = name;
            profile["starLevel"] = starLevel;
            profile["cueChances"] = cueChances;

            base.Serialize(builder);
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);

            // A null or empty profile leaves the fields unchanged.
            if (CustomTable.IsNotNullOrEmpty(profile))
            {
                name = profile.GetString("name");
                starLevel = profile.GetInt16("starLevel");
                cueChances = profile.GetList<ProductChance>("cueChances");
            }
        }

        public void Specify()
        {
            name = profile.GetString("name");
            starLevel = Profile.GetInt16("starLevel");
            cueChances = Profile.GetList<ProductChance>("cueChances");
        }

        public void Generalize()
        {
            profile["name"] = name;
            profile["starLevel"] = starLevel;
            profile["cueChances"] = cueChances;
        }
    }
}
