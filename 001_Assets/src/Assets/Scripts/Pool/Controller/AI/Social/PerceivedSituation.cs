/*
 * Carries one perceived event from AICharacter's handlers to its delayed processing: the reaction
 * to perform, how strictly to handle it, and the mood shift to apply.
 */
#region using
using System;
#endregion

namespace Assets.Scripts.Pool.Controller.AI.Social
{
    public class PerceivedSituation
    {
        /// <summary>
        /// Ignore is dropped at queueing, MustReact skips the probability roll, and CouldReact
        /// depends on it.
        /// </summary>
        public enum HandleType
        {
            CouldReact,
            MustReact,
            Ignore
        }

        protected Affect affectShift;
        protected DateTime timestamp;
        protected HandleType howToHandle;
        protected ExpressiveAction reactionToEvent;

        #region CONSTRUCTOR

        public PerceivedSituation(ExpressiveAction reactionToEvent = null, HandleType howToHandel = HandleType.CouldReact)
        {
            timestamp = DateTime.Now;
            // Defaults to a zero shift, so applying an unset shift changes nothing.
            affectShift = new Affect();
            HowToHandle = howToHandel;
            this.reactionToEvent = reactionToEvent;
        }

        #endregion

        #region PROPERTIES

        public Affect AffectShift {
            get { return affectShift; }
            set { affectShift = value; }
        }

        public HandleType HowToHandle {
            get { return howToHandle; }
            set { howToHandle = value; }
        }

        public ExpressiveAction ReactionToEvent {
            get { return reactionToEvent; }
            set { reactionToEvent = value; }
        }

        #endregion
    }
}
