/*
 * Holds one cached language, with its key code, version and string table, written and read under
 * the names "Keycode", "Version" and "Payload". Serialize and Deserialize use matching names and
 * types for each field, and must keep doing so for stored entries to read back.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Utilities;
using Drarorel.Collections;
using Drarorel.SDK.Utilities;

namespace Drarorel.SDK.Localization.Internal
{
    public class CachedLanguage : Serializable
    {
        public string Keycode;
        public int Version;
        public CustomTable Payload;

        public CachedLanguage() { }

        public override void Serialize(Serialization.Builder builder)
        {
            builder.Write("Keycode", Keycode);
            builder.Write("Version", Version);
            builder.Write("Payload", Payload);
        }

        public override void Deserialize(Serialization.Parser parser)
        {
            Keycode = parser.ReadString("Keycode");
            Version = parser.ReadInt32("Version");
            Payload = parser.ReadTable("Payload");
        }
    }
}
