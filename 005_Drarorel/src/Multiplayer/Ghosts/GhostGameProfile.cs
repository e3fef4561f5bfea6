/*
 * Identifies a ghost game recording by a numeric id, a section mode and a one-byte version, and
 * converts it to and from serialized form.
 */
using System;

using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Games;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Ghosts
{
    public class GhostGameProfile : Serializable
    {
        private long                            id;
        private GameSectionModeIdentifier         sectionModeID;
        private byte                            version;

        public GhostGameProfile()
        {
        }
        /// <summary>
        /// SectionModeID and Version have no setters, so only this constructor or Deserialize can
        /// set them.
        /// </summary>
        public GhostGameProfile(long id, GameSectionModeIdentifier sectionModeID, byte version)
        {
            this.id = id;
            this.sectionModeID = sectionModeID;
            this.version = version;
        }

        public long ID
        {
            get { return id; }
            set { id = value; }
        }
        public GameSectionModeIdentifier SectionModeID
        {
            get { return sectionModeID; }
        }
        public byte Version
        {
            get { return version; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("id", id);
            // The section mode is stored in string form under the key "activityLevelID", and
            // Deserialize parses that same key back with GameSectionModeIdentifier.Parse.
            builder.Write("activityLevelID", sectionModeID.ToString());
            builder.Write("version", version);
        }
        public override void Deserialize(Parser parser)
        {
            id = parser.ReadInt64("id");
            sectionModeID = GameSectionModeIdentifier.Parse(parser.ReadString("activityLevelID"), true);
            version = parser.ReadByte("version");
        }
    }
}
