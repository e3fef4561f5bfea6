/*
 * Represents a mood as a point on two axes, proactivity and enjoyment, each clamped to -50..50. It
 * offers presets for named moods and a diagnosis that finds the nearest preset. AICharacter keeps
 * one as its state and adds scaled presets to it.
 */
#region using

using System;
using UnityEngine;

#endregion

namespace Assets.Scripts.Pool.Controller.AI.Social
{
    public class Affect
    {
        /// <summary>
        /// RANGE equals MAX_VALUE minus MIN_VALUE and is used to map either axis onto 0..1.
        /// </summary>
        public const float MIN_VALUE = -50;
        public const float RANGE = 100;
        public const float MAX_VALUE = 50;
        public const float MIDDLE_VALUE = 0;

        private float proactivity;
        private float enjoyment;

        public Affect(float proactivity, float enjoyment)
        {
            this.Proactivity = proactivity;
            this.Enjoyment = enjoyment;
        }

        public Affect() : this(0, 0)
        {
        }

        /// <summary>
        /// Each axis is drawn at random within its own bounds, then clamped by the setters.
        /// </summary>
        public Affect(float proactivityMin, float proactivityMax, float enjoymentMin, float enjoymentMax) :
            this(UnityEngine.Random.Range(proactivityMin, proactivityMax), UnityEngine.Random.Range(enjoymentMin, enjoymentMax))
        {
        }

        #region PROPERTIES

        public float Proactivity {
            get{
                return proactivity;
            }

            // Out-of-range values are clamped rather than rejected, so repeated shifts saturate at
            // the limits.
            set {
                if (value < MIN_VALUE){
                    proactivity = MIN_VALUE;
                }else if (value > MAX_VALUE){
                    proactivity = MAX_VALUE;
                }else{
                    proactivity = value;
                }
            }
        }

        public float NormalizedProactivity {
            get{
                // Maps -50..50 onto 0..1; for example, proactivity 0 gives 0.5 and 25 gives 0.75.
                return ((Proactivity + MAX_VALUE) / RANGE);
            }
        }

        public float Enjoyment {
            get{
                return enjoyment;
            }

            set {
                if (value < MIN_VALUE){
                    enjoyment = MIN_VALUE;
                }else if (value > MAX_VALUE){
                    enjoyment = MAX_VALUE;
                }else{
                    enjoyment = value;
                }
            }
        }

        public float NormalizedEnjoyment {
            get{
                return ((Enjoyment + MAX_VALUE) / (RANGE));
            }
        }

        #endregion

        #region MoodType

        public enum MoodType
        {
            Neutral,
            Active,
            Excited,
            Happy,
            Relaxed,
            Calm,
            Depressed,
            Sad,
            Stressed
        }

        #endregion

        #region PUBLIC MEMBER

        #region CreateMood

        /// <summary>
        /// Presets lie on an axis at 0.8 of the limit or on a diagonal at 0.5 of it; for example,
        /// Excited is (25, 25) and Calm is (-40, 0). Neutral and any unlisted value give (0, 0).
        /// </summary>
        public static Affect CreateMood(MoodType moodType)
        {
            switch(moodType){
                case (MoodType.Active): return new Affect(MAX_VALUE * 0.8f, MIDDLE_VALUE);
                case (MoodType.Excited): return new Affect(MAX_VALUE * 0.5f, MAX_VALUE * 0.5f);
                case (MoodType.Happy): return new Affect(MIDDLE_VALUE, MAX_VALUE * 0.8f);
                case (MoodType.Relaxed): return new Affect(MIN_VALUE * 0.5f, MAX_VALUE * 0.5f);
                case (MoodType.Calm): return new Affect(MIN_VALUE * 0.8f, MIDDLE_VALUE);
                case (MoodType.Depressed): return new Affect(MIN_VALUE * 0.5f, MIN_VALUE * 0.5f);
                case (MoodType.Sad): return new Affect(MIDDLE_VALUE, MIN_VALUE * 0.8f);
                case (MoodType.Stressed): return new Affect(MAX_VALUE * 0.5f, MIN_VALUE * 0.5f);
                default: return new Affect(MIDDLE_VALUE, MIDDLE_VALUE);
            }
        }

        #endregion

        #region SetAffect

        public void SetAffect(int proactivity, int enjoyment)
        {
            this.Proactivity = proactivity;
            this.Enjoyment = enjoyment;
        }

        #endregion

        #region Distance

        /// <summary>
        /// Euclidean distance between the two points, truncated to an int.
        /// </summary>
        public int Distance(Affect otherAffect)
        {
            float xDiff = Proactivity - otherAffect.Proactivity;
            float yDiff = Enjoyment - otherAffect.Enjoyment;

            return (int)Math.Sqrt(xDiff * xDiff + yDiff * yDiff);
        }

        #endregion

        #region Diagnose

        /// <summary>
        /// Show the closest type of mood
        /// </summary>
        public static MoodType Diagnose(Affect someonesAffect)
        {
            // Starts from Neutral and switches only to a strictly closer preset, so a tie goes to
            // the earlier enum value. For example, (0, 30) is 30 from Neutral, 10 from Happy (0,
            // 40) and 25 from Excited, which gives Happy.
            var resultType = MoodType.Neutral;
            MoodType type = resultType;
            
            int distance = CreateMood(resultType).Distance(someonesAffect);
            int cycleDistance;
            foreach (MoodType moodType in Enum.GetValues(typeof(MoodType)))
            {
                type = moodType;
                cycleDistance = CreateMood(type).Distance(someonesAffect);
                if (cycleDistance < distance)
                {
                    distance = cycleDistance;
                    resultType = type;
                }
            }

            return resultType;
        }

        #endregion

        #endregion
    }
}
