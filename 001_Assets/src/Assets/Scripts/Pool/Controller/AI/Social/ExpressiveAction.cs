/*
 * Records one chat act in AICharacter's interaction log: the message ID (-1 for silence), whether
 * the owner sent it, the affect passed in, whether an answer is expected, and the creation time
 * that the time-window counters compare against.
 */
#region using
using System;
#endregion

namespace Assets.Scripts.Pool.Controller.AI.Social
{
    public class ExpressiveAction
    {
        private bool fromOwner;
        private short messageId;
        private Affect charactersAffectSnapshot;
        private DateTime timestamp;
        private bool isSomeReactionExpected;
        #region CONSTRUCTOR

        public ExpressiveAction(short messageId = -1, Affect charactersAffectSnapshot = null, bool isSomeReactionExpected = false, bool fromOwner = false)
        {
            this.messageId = messageId;
            this.fromOwner = fromOwner;
            this.charactersAffectSnapshot = charactersAffectSnapshot;
            this.isSomeReactionExpected = isSomeReactionExpected;
            // A missing affect is replaced by the Neutral preset, so the property is never null.
            if (this.charactersAffectSnapshot == null)
            {
                this.charactersAffectSnapshot = Affect.CreateMood(Affect.MoodType.Neutral);
            }

            // Set when the action is created, not when it is performed or logged.
            this.timestamp = DateTime.Now;
        }

        #endregion

        #region PROPERTIES

        public bool FromOwner {
            get { return fromOwner; }
        }

        public short MessageId {
            get { return messageId; }
        }

        public Affect CharactersAffectSnapshot {
            get { return charactersAffectSnapshot; }
        }

        public DateTime Timestamp {
            get { return timestamp; }
        }

        public bool IsSomeReactionExpected {
            get { return isSomeReactionExpected; }
            set { isSomeReactionExpected = value; }
        }

        #endregion
    }
}
