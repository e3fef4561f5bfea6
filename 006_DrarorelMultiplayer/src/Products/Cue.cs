/*
 * A cue product holding its stats, their maximums and worn-down minimums, its level and category,
 * and the owned copy's lifetimes. These values are kept in fields and mirrored into the inherited
 * profile table. A cue is built either by Deserialize, which reads the fields from profile, or
 * from a user's owned product. That path parses the product's profile text, copies key, level and
 * category from the cue definitions, and then calls Specify. The Current properties scale each
 * stat by the lifetime left through Worn, and the Real properties map the raw stats onto fixed
 * ranges held in static fields.
 */
using System;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Users;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Client.Definitions;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.Products
{
    public class Cue : GameProduct, ISpecifiable
    {
        private string name;
        private short starLevel;
        private short spin;
        private short spinMax;
        private short speed;
        private short speedMax;
        private short boost;
        private short boostMax;
        private short aim;
        private short minSpeed;
        private short minSpin;
        private short minBoost;
        private short minAim;
        private short level;
        private CueCategory category;
        private long originValue;
        private long userProductID;

        public Cue() { }

        /// <summary>
        /// Builds an owned cue from a user product. The ids and both lifetimes come from the user
        /// product, the stats from its parsed specificProfile table, and key, level and category
        /// from CuesDef by product id.
        /// </summary>
        public Cue(UserProduct userProduct)
        {
            id = userProduct.ProductID;
            userProductID = userProduct.ID;
            originValue = userProduct.OriginValue;
            lifetime = userProduct.CurrentValue;

            profile = CustomTable.Parse(userProduct.Profile, ParseMode.OnlyDeserialize).GetTable("specificProfile");
            // The definition is looked up by the id assigned above, so id must be set before this
            // line.
            Cue definition = CuesDef.Instance.GetItemById(id);
            key = definition.key;
            // The unlock level and the shop category belong to the cue's product definition.
            level = definition.level;
            category = definition.category;

            // Stats are filled only when the parsed profile has entries; otherwise they stay 0.
            if (CustomTable.IsNotNullOrEmpty(profile))
                Specify();
        }

        public string Name
        {
            get { return name; }
        }

        public short StarLevel
        {
            get { return starLevel; }
        }

        public short Spin
        {
            get { return spin; }
        }

        public short SpinMax
        {
            get { return spinMax; }
        }

        public short Speed
        {
            get { return speed; }
        }

        public short SpeedMax
        {
            get { return speedMax; }
        }

        public short Boost
        {
            get { return boost; }
        }

        public short BoostMax
        {
            get { return boostMax; }
        }

        /// <summary>
        /// The profile's boost stat, under the name the cue panels and the inventory use.
        /// </summary>
        public short XpBoost
        {
            get { return boost; }
        }

        public short Aim
        {
            get { return aim; }
        }

        /// <summary>
        /// The floors the stats wear down to when the cue's lifetime is used up.
        /// </summary>
        public short MinSpeed
        {
            get { return minSpeed; }
        }

        public short MinSpin
        {
            get { return minSpin; }
        }

        public short MinXpBoost
        {
            get { return minBoost; }
        }

        public short MinAim
        {
            get { return minAim; }
        }

        /// <summary>
        /// The player level at which the cue becomes available.
        /// </summary>
        public short Level
        {
            get { return level; }
        }

        public CueCategory Category
        {
            get { return category; }
        }

        /// <summary>
        /// The lifetime the owned cue started with; Lifetime holds what is left of it.
        /// </summary>
        public long OriginValue
        {
            get { return originValue; }
        }

        /// <summary>
        /// Stats as worn by use: each falls linearly from its full value towards its minimum as
        /// Lifetime runs down from OriginValue to 0. A cue with 30 of 60 left and speed 8, min
        /// speed 4 has a current speed of 6. A cue without an origin lifetime does not wear.
        /// </summary>
        public float CurrentSpeed
        {
            get { return Worn(speed, minSpeed); }
        }

        public float CurrentSpin
        {
            get { return Worn(spin, minSpin); }
        }

        public float CurrentXpBoost
        {
            get { return Worn(boost, minBoost); }
        }

        public float CurrentAim
        {
            get { return Worn(aim, minAim); }
        }

        private float Worn(short full, short min)
        {
            // A zero origin would mean dividing by zero, so a zero or negative origin returns the
            // full stat with no wear.
            if (originValue <= 0)
                return full;

            // The fraction left is clamped to 0..1, so a lifetime above the origin gives the full
            // stat and a negative one gives the minimum. Lifetime 15 of 60 with aim 10 and min aim
            // 2 gives 2 + 8 × 0.25 = 4.
            float left = Math.Max(0f, Math.Min(1f, (float)lifetime / originValue));
            return min + (full - min) * left;
        }

        public long UserProductID
        {
            get { return userProductID; }
            set { userProductID = value; }
        }

        /// <summary>
        /// Shared ranges for the Real properties. They are public and static, so changing one
        /// changes the result for every cue.
        /// </summary>
        public static float cueSpeedMin = 10f;
        public static float cueSpeedMax = 30f;

        public static float cueSpinMin = 1f;
        public static float cueSpinMax = 8f;

        public static float cueBoostMin = 1f;
        public static float cueBoostMax = 5f;

        public float RealSpeed
        {
            // Treats the raw speed as a percentage and maps it onto 10..30, so speed 50 gives 10 +
            // 0.5 × 20 = 20. It uses the full speed, not CurrentSpeed, and a speed above 100 goes
            // past the maximum.
            get { return cueSpeedMin + (Speed / 100f) * (cueSpeedMax - cueSpeedMin); }
        }

        public float RealSpin
        {
            get { return cueSpinMin + (Spin / 100f) * (cueSpinMax - cueSpinMin); }
        }

        public float RealBoost
        {
            // Boost 25 gives 1 + 0.25 × 4 = 2.
            get { return cueBoostMin + (Boost / 100f) * (cueBoostMax - cueBoostMin); }
        }

        public bool CanUpgrade
        {
            // True whenever boost differs from its maximum, including when boost is above it.
            get { return Boost != BoostMax; }
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);

            // Unlike Specify, this also reads level and category from the profile.
            if (CustomTable.IsNotNullOrEmpty(profile))
            {
                name = profile.GetString("name");
                starLevel = profile.GetInt16("starLevel");
                spin = profile.GetInt16("spin");
                spinMax = profile.GetInt16("spinMax");
                speed = profile.GetInt16("speed");
                speedMax = profile.GetInt16("speedMax");
                boost = profile.GetInt16("boost");
                boostMax = profile.GetInt16("boostMax");
                aim = profile.GetInt16("aim");
                minSpeed = profile.GetInt16("minSpeed");
                minSpin = profile.GetInt16("minSpin");
                minBoost = profile.GetInt16("minBoost");
                minAim = profile.GetInt16("minAim");
                level = profile.GetInt16("level");
                category = (CueCategory)profile.GetInt16("category");
            }
        }

        public override void Serialize(Builder builder)
        {
            // Every field, including level and category, goes into profile before base.Serialize
            // is called.
            profile["name"] = name;
            profile["starLevel"] = starLevel;
            profile["spin"] = spin;
            profile["spinMax"] = spinMax;
            profile["speed"] = speed;
            profile["speedMax"] = speedMax;
            profile["boost"] = boost;
            profile["boostMax"] = boostMax;
            profile["aim"] = aim;
            profile["minSpeed"] = minSpeed;
            profile["minSpin"] = minSpin;
            profile["minBoost"] = minBoost;
            profile["minAim"] = minAim;
            profile["level"] = level;
            profile["category"] = (short)category;

            base.Serialize(builder);
        }

        /// <summary>
        /// Reads the stats but not level or category; the user-product constructor takes those from
        /// the cue definition instead.
        /// </summary>
        public void Specify()
        {
            name = profile.GetString("name");
            starLevel = Profile.GetInt16("starLevel");
            spin = Profile.GetInt16("spin");
            spinMax = Profile.GetInt16("spinMax");
            speed = Profile.GetInt16("speed");
            speedMax = Profile.GetInt16("speedMax");
            boost = Profile.GetInt16("boost");
            boostMax = Profile.GetInt16("boostMax");
            aim = Profile.GetInt16("aim");
            minSpeed = Profile.GetInt16("minSpeed");
            minSpin = Profile.GetInt16("minSpin");
            minBoost = Profile.GetInt16("minBoost");
            minAim = Profile.GetInt16("minAim");
        }

        /// <summary>
        /// Writes back the same fields that Specify reads, so level and category stay as they
        /// already are in profile.
        /// </summary>
        public void Generalize()
        {
            profile["name"] = name;
            profile["starLevel"] = starLevel;
            profile["spin"] = spin;
            profile["spinMax"] = spinMax;
            profile["speed"] = speed;
            profile["speedMax"] = speedMax;
            profile["boost"] = boost;
            profile["boostMax"] = boostMax;
            profile["aim"] = aim;
            profile["minSpeed"] = minSpeed;
            profile["minSpin"] = minSpin;
            profile["minBoost"] = minBoost;
            profile["minAim"] = minAim;
        }
    }
}
