/*
 * A game product whose collectible details live in the inherited profile table: name, collection,
 * attractivity, substitutes, level, category and description. Deserialize reads them from profile
 * after the base has run, and Serialize writes them into profile before calling the base. Specify
 * and Generalize make the same two copies without any serialization.
 */
using Drarorel.Multiplayer.Games;
using Drarorel.Serialization;
using System.Collections.Generic;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.Products
{
    public class Collectible : GameProduct, ISpecifiable
    {
        private string name;
        private short collectionID;
        private short attractivity;
        private List<Money> substitutes;
        private short level;
        private CollectibleCategory category;
        private string description;

        public Collectible() { }

        public string Name
        {
            get { return name; }
        }

        public short CollectionID
        {
            get { return collectionID; }
        }

        public short Attractivity
        {
            get { return attractivity; }
        }

        public List<Money> Substitutes
        {
            get { return substitutes; }
        }

        /// <summary>
        /// The player level at which the collectible becomes available.
        /// </summary>
        public short Level
        {
            get { return level; }
        }

        public CollectibleCategory Category
        {
            get { return category; }
        }

        public string Description
        {
            get { return description; }
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);

            // When the profile is null or empty the fields are left untouched and keep their
            // previous or default values.
            if (CustomTable.IsNotNullOrEmpty(profile))
            {
                name = profile.GetString("name");
                collectionID = profile.GetInt16("collectionID");
                attractivity = profile.GetInt16("attractivity");
                substitutes = profile.GetList<Money>("substitutes");
                level = profile.GetInt16("level");
                // The category is stored as a short and cast back to the enum; Serialize and
                // Generalize store it the same way.
                category = (CollectibleCategory)profile.GetInt16("category");
                description = profile.GetString("description");
            }
        }

        public override void Serialize(Builder builder)
        {
            // Profile entries are updated first because base.Serialize is called last.
            profile["name"] = name;
            profile["collectionID"] = collectionID;
            profile["attractivity"] = attractivity;
            profile["substitutes"] = substitutes;
            profile["level"] = level;
            profile["category"] = (short)category;
            profile["description"] = description;

            base.Serialize(builder);
        }

        /// <summary>
        /// Unlike Deserialize, this reads without first checking that profile is non-empty.
        /// </summary>
        public void Specify()
        {
            name = profile.GetString("name");
            collectionID = Profile.GetInt16("collectionID");
            attractivity = Profile.GetInt16("attractivity");
            substitutes = Profile.GetList<Money>("substitutes");
            level = Profile.GetInt16("level");
            category = (CollectibleCategory)Profile.GetInt16("category");
            description = Profile.GetString("description");
        }

        public void Generalize()
        {
            profile["name"] = name;
            profile["collectionID"] = collectionID;
            profile["attractivity"] = attractivity;
            profile["substitutes"] = substitutes;
            profile["level"] = level;
            profile["category"] = (short)category;
            profile["description"] = description;
        }
    }
}
