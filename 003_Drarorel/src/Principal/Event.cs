/*
 * Holds one event: an integer ID, a timestamp, a short type code and a payload object, all
 * serialized by name. Constructors take the type as a short or as an enum passed through
 * Convert.ToInt16, and use DateTime.UtcNow when no time is given. No constructor sets the ID; it
 * is assigned afterwards through EventID, as EventList.Insert does. Payload accessors cast the
 * stored object to IEventData, ISerializable or Unknown. Deserialize fills ID, time and type first
 * and then passes this instance to EventProvider.Parse to rebuild the payload.
 */
using Drarorel.Runtime.Events;
using Drarorel.Serialization;

using System;

// ReSharper disable once CheckNamespace
namespace Drarorel.Principal
{
    public class Event : Serializable
    {
        public const string SERIALIZE_VERSION = "suv";

        protected int eventID;
        protected DateTime time;
        protected short type;
        protected object data;

        public Event() { }

        public Event(short type, DateTime time, object data)
        {
            this.type = type;
            this.time = time;
            this.data = data;
        }

        public Event(Enum type, DateTime time, object data)
        {
            // Convert.ToInt16 throws OverflowException when the enum's value lies outside the
            // short range.
            this.type = Convert.ToInt16(type);
            this.time = time;
            this.data = data;
        }

        public Event(short type, object data)
        {
            this.type = type;
            this.time = DateTime.UtcNow;
            this.data = data;
        }

        public Event(Enum type, object data)
        {
            this.type = Convert.ToInt16(type);
            this.time = DateTime.UtcNow;
            this.data = data;
        }

        public int EventID
        {
            get { return this.eventID; }
            set { this.eventID = value; }
        }

        public short Type { get { return this.type; } }

        public DateTime Time { get { return this.time; } }

        /// <summary>
        /// Gives null when the payload is not an IEventData.
        /// </summary>
        public IEventData Data { get { return this.data as IEventData; } }

        public ISerializable DataObject { get { return this.data as ISerializable; } }

        public Unknown DataUnknown
        {
            get
            {
                // Null payload maps to Unknown.Empty; a stored Unknown is returned as it is; any
                // other payload must cast to IEventData and ISerializable and is wrapped by its
                // ToString text.
                if (this.data == null) return Unknown.Empty;
                if (this.data is Unknown) return (Unknown)this.data;
                return new Unknown(((ISerializable)(IEventData)this.data).ToString());
            }
        }

        /// <summary>
        /// The payload must hold an Unknown; its text is handed to Serializer.From with the given
        /// format and version.
        /// </summary>
        public T ParseData<T>(int version, ContentFormat format = ContentFormat.Json)
            where T : Serialization.ISerializable, new() { return Serializer.From<T>(format, ((Unknown)data).ToString(), version); }

        public override void Serialize(Builder builder)
        {
            builder.Write("eventID", this.eventID);
            builder.Write("time", this.time);
            builder.Write("type", this.type);

            // Null is written through the IEventData overload, an Unknown through its own
            // overload, and anything else as IEventData.
            if (this.data == null)
                builder.Write("data", this.data as IEventData);
            else if (this.data is Unknown)
                builder.Write("data", (Unknown)this.data);
            else
                builder.Write("data", this.data as IEventData);
        }

        public override void Deserialize(Parser parser)
        {
            this.eventID = parser.ReadInt32("eventID");
            this.time = parser.ReadDateTime("time");
            this.type = parser.ReadInt16("type");
            // Runs after the other fields are set, so the provider sees this event's ID, time and
            // type.
            this.data = EventProvider.Parse(this, parser);
        }
    }
}
