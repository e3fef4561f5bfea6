using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Users;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Client.Definitions;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.Products
{
    /// <summary>
    /// Cue stats stored as 0-100 style shorts in the profile and mapped onto real ranges below.
    /// </summary>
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
        private long userProductID;

        public Cue() { }

        public Cue(UserProduct userProduct)
        {
            id = userProduct.ProductID;
            userProductID = userProduct.ID;

            // Specific stats come from the nested specificProfile table of the user product's
            // profile.
            profile = CustomTable.Parse(userProduct.Profile, ParseMode.OnlyDeserialize).GetTable("specificProfile");
            key = CuesDef.Instance.GetItemById(id).key;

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

        public long UserProductID
        {
            get { return userProductID; }
            set { userProductID = value; }
        }

        /// <summary>
        /// Ranges for the stat mapping; these are static and mutable, so changing one affects every
        /// cue.
        /// </summary>
        public static float cueSpeedMin = 10f;
        public static float cueSpeedMax = 30f;

        public static float cueSpinMin = 1f;
        public static float cueSpinMax = 8f;

        public static float cueBoostMin = 1f;
        public static float cueBoostMax = 5f;

        public float RealSpeed
        {
            // Linear map: Speed 50 gives 10 + 0.5 * 20 = 20.
            get { return cueSpeedMin + (Speed / 100f) * (cueSpeedMax - cueSpeedMin); }
        }

        public float RealSpin
        {
            // Spin 100 gives 1 + 1.0 * 7 = 8.
            get { return cueSpinMin + (Spin / 100f) * (cueSpinMax - cueSpinMin); }
        }

        public float RealBoost
        {
            get { return cueBoostMin + (Boost / 100f) * (cueBoostMax - cueBoostMin); }
        }

        /// <summary>
        /// Only boost is compared; spin and speed below their maximum do not make a cue upgradable.
        /// </summary>
        public bool CanUpgrade
        {
            get { return Boost != BoostMax; }
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);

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
            }
        }

        /// <summary>
        /// Profile must be filled before base.Serialize writes it.
        /// </summary>
        public override void Serialize(Builder builder)
        {
            profile["name"] = name;
            profile["starLevel"] = starLevel;
            profile["spin"] = spin;
            profile["spinMax"] = spinMax;
            profile["speed"] = speed;
            profile["speedMax"] = speedMax;
            profile["boost"] = boost;
            profile["boostMax"] = boostMax;

            base.Serialize(builder);
        }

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
        }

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
        }
    }
}
