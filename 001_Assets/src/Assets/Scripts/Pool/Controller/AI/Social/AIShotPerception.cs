/*
 * Maps a shot result to a coarse class that AICharacter uses to choose chat and mood. The shot
 * state gives a base class, and each recognized skill shot may raise it. Only the static Classify
 * does any work, and a null shot is Neutral.
 */
#region using

using Drarorel.Multiplayer.SkillShots;
using Drarorel.Multiplayer.Rules;
using Drarorel.Multiplayer.Rooms.Messages;

#endregion

namespace Assets.Scripts.Pool.Controller.AI.Social
{
    public class AIShotPerception
    {
        /// <summary>
        /// The numeric values matter: Classify keeps the larger value, so Bad, Terrible, WTF and
        /// End (4 to 7) are never replaced by a skill-shot class (1 to 3).
        /// </summary>
        public enum ShotClassificationType
        {
            Neutral = 0,
            Good = 1,
            Great = 2,
            GodLike = 3,
            Bad = 4,
            Terrible = 5,
            WTF = 6,
            End = 7
        }

        #region CONSTRUCTOR

        public AIShotPerception()
        {
        }

        #endregion

        #region PUBLIC MEMBER

        #region Classify

        /// <summary>
        /// Classify the shot and create emotional reaction to it
        /// </summary>
        public static ShotClassificationType Classify(ShotResultData shotData)
        {
            // Null input and unlisted states fall back to Neutral.
            ShotClassificationType result = ShotClassificationType.Neutral;

            if (shotData != null)
            {
                // react to the result of the shot
                switch (shotData.State)
                {
                    case (ShotResultState.EmptyIll):
                        result = ShotClassificationType.Neutral;
                        break;
                    case (ShotResultState.HitIll):
                        result = ShotClassificationType.End;
                        break;
                    case (ShotResultState.NotEmptyIll):
                        result = ShotClassificationType.Bad;
                        break;
                    case (ShotResultState.RuleWin):
                        result = ShotClassificationType.End;
                        break;
                    default:
                        result = ShotClassificationType.Neutral;
                        break;
                }

                // check skill shots to react on players awesomeness
                if (shotData.SkillShots != null)
                {
                    ShotClassificationType skillShotResult = ShotClassificationType.Neutral;
                    // Each skill shot ID maps to Good, Great or GodLike, and unlisted IDs map to
                    // Neutral. A class replaces the result only when its value is higher, so the
                    // best shot wins. For example, state EmptyIll with skill shots 1 and 8 ends as
                    // GodLike, while NotEmptyIll with shot 8 stays Bad.
                    foreach (SkillShotScore shot in shotData.SkillShots)
                    {
                        switch (shot.SkillShotID)
                        {
                            case (1):
                            case (2):
                            case (9):
                            case (10):
                                {
                                    skillShotResult = ShotClassificationType.Good;
                                }
                                break;

                            case (3):
                            case (4):
                            case (5):
                            case (6):
                            case (7):
                            case (11):
                            case (12):
                            case (13):
                            case (17):
                            case (18):
                                {
                                    skillShotResult = ShotClassificationType.Great;
                                }
                                break;
                            case (8):
                            case (14):
                            case (15):
                            case (16):
                                {
                                    skillShotResult = ShotClassificationType.GodLike;
                                }
                                break;

                            default:
                                {
                                    skillShotResult = ShotClassificationType.Neutral;
                                }
                                break;
                        }


                        // React on the best shot in the frame
                        if (skillShotResult > result)
                        {
                            result = skillShotResult;
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #endregion
    }
}
