/*
 * Holds the state of one ghost match attempt: a token, the section mode and version, the id of the
 * game profile, and typed match and score profiles. It defines no Serialize or Deserialize
 * overrides of its own and only stores values through its properties.
 */
using System;

using Drarorel.Multiplayer.Games;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Ghosts
{
    /// <summary>
    /// Unlike GhostMatch, the type parameters here carry no parameterless-constructor constraint,
    /// only a base-class one.
    /// </summary>
    public class GhostMatchContext<TMatchProfile, TScoreProfile> : Serializable
        where TMatchProfile : GhostMatchProfile
        where TScoreProfile : GhostScoreProfile
    {
        private string                          tokenID;
        private GameSectionModeIdentifier         sectionModeID;
        private byte                            version;
        private long                            gameProfileID;
        private TMatchProfile                   matchProfile;
        private TScoreProfile                   scoreProfile;

        public GhostMatchContext()
        {
        }

        public string TokenID
        {
            get { return tokenID; }
            set { tokenID = value; }
        }
        /// <summary>
        /// LevelModeID exposes the sectionModeID field under a different name.
        /// </summary>
        public GameSectionModeIdentifier LevelModeID
        {
            get { return sectionModeID; }
            set { sectionModeID = value; }
        }
        public byte Version
        {
            get { return version; }
            set { version = value; }
        }
        public long GameProfileID
        {
            get { return gameProfileID; }
            set { gameProfileID = value; }
        }
        public TMatchProfile MatchProfile
        {
            get { return matchProfile; }
            set { matchProfile = value; }
        }
        public TScoreProfile ScoreProfile
        {
            get { return scoreProfile; }
            set { scoreProfile = value; }
        }
    }
}
