/*
 * Bundles a match id with its user, ghost game profile and ghost match profile, each of a subtype
 * the caller chooses. Serialize writes the four parts under fixed keys and Deserialize reads them
 * back in the same order. The two methods must therefore be changed together.
 */
using System;

using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Users;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Ghosts
{
    /// <summary>
    /// Every type argument must derive from the named base class and offer a public parameterless
    /// constructor.
    /// </summary>
    public class GhostMatch<TUser, TGameProfile, TMatchProfile> : Serializable
        where TUser : User, new()
        where TGameProfile : GhostGameProfile, new()
        where TMatchProfile : GhostMatchProfile, new()
    {
        private long                            id;
        private TUser                           user;
        private TGameProfile                    gameProfile;
        private TMatchProfile                   matchProfile;

        public GhostMatch()
        {
        }
        public GhostMatch(long id, TUser user, TGameProfile gameProfile, TMatchProfile matchProfile)
        {
            this.id = id;
            this.user = user;
            this.gameProfile = gameProfile;
            this.matchProfile = matchProfile;
        }

        public long ID
        {
            get { return id; }
            set { id = value; }
        }
        public TUser User
        {
            get { return user; }
            set { user = value; }
        }
        public TGameProfile GameProfile
        {
            get { return gameProfile; }
            set { gameProfile = value; }
        }
        public TMatchProfile MatchProfile
        {
            get { return matchProfile; }
            set { matchProfile = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("id", id);
            builder.Write("user", user);
            builder.Write("gameProfile", gameProfile);
            builder.Write("matchProfile", matchProfile);
        }
        public override void Deserialize(Parser parser)
        {
            id = parser.ReadInt64("id");
            // The nested objects are read back as this instance's generic types, so the reading
            // side's type arguments decide which subtypes are created.
            user = parser.Read<TUser>("user");
            gameProfile = parser.Read<TGameProfile>("gameProfile");
            matchProfile = parser.Read<TMatchProfile>("matchProfile");
        }
    }
}
