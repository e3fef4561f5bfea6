using System;
using System.ComponentModel;

using Drarorel.Multiplayer;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users
{
    [Serializable]
    public class UserAvatarSettings : Serializable
    {
        [Description("true - copy data from 'url', false - save url as final 'url'.")]
        private bool copy;
        [Description("Temp file url for moving to an user resource location.")]
        private string url;
        [Description("Query string, without '?'.")]
        private string query;

        public UserAvatarSettings()
        {
        }

        public bool Copy
        {
            get { return copy; }
        }
        public string Url
        {
            get { return url; }
        }
        public string Query
        {
            get { return query; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("copy", copy);
            builder.Write("url", url);
            builder.Write("query", query);
        }
        public override void Deserialize(Parser parser)
        {
            // In non-binary formats, properties are read by name in whatever order they arrive, and a
            // null name ends the loop. Unknown names are skipped; a field that is absent keeps its
            // previous value.
            if (parser.Format != ContentFormat.Binary)
            {
                string propName;
                while ((propName = parser.ReadProperty()) != null)
                {
                    switch (propName)
                    {
                        case "copy": copy = parser.ReadBoolean("copy"); continue;
                        case "url": url = parser.ReadString("url", false); continue;
                        case "query": query = parser.ReadString("query", false); continue;
                        default: parser.ReadUnknown(propName); continue;
                    }
                }
                return;
            }
            // Binary format reads the three fields in a fixed order, which must match the write
            // order in Serialize.
            copy = parser.ReadBoolean("copy");
            url = parser.ReadString("url", false);
            query = parser.ReadString("query", false);
        }
    }
}
