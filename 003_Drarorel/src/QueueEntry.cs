/*
 * Holds one queued request: a target URI, a header table, payload bytes and a numeric hash, all
 * written and read by name. Constructors that take a ServiceRequest turn it into bytes at once
 * with Serializer.ToBinary, using the version from the headers, so headers must not be null there.
 * The constructor without a uri leaves it null, and hash defaults to zero.
 */
using Drarorel.Collections;
using Drarorel.Serialization;

// ReSharper disable once CheckNamespace
namespace Drarorel
{
    public class QueueEntry : Serializable
    {
        protected long hash;
        protected string uri;
        protected HeaderTable headers;
        protected byte[] data;

        public QueueEntry() { }

        public QueueEntry(HeaderTable headers, Runtime.Services.ServiceRequest request, long hash = 0L)
        {
            this.headers = headers;
            // headers.Version picks the binary format version; null headers throw
            // NullReferenceException here.
            this.data = Serializer.ToBinary(request, headers.Version);
            this.hash = hash;
        }

        public QueueEntry(string uri, HeaderTable headers, byte[] data, long hash = 0L)
        {
            this.uri = uri;
            this.headers = headers;
            this.data = data;
            this.hash = hash;
        }

        public QueueEntry(string uri, HeaderTable headers, Runtime.Services.ServiceRequest request, long hash = 0L)
        {
            this.uri = uri;
            this.headers = headers;
            this.data = Serializer.ToBinary(request, headers.Version);
            this.hash = hash;
        }

        public string Uri
        {
            get { return this.uri; }
            set { this.uri = value; }
        }

        public HeaderTable Headers
        {
            get { return this.headers; }
            set { this.headers = value; }
        }

        public byte[] Data { get { return this.data; } }

        ~QueueEntry()
        {
            this.uri = null;
            this.headers = null;
            this.data = null;
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("hash", this.hash);
            builder.Write("uri", this.uri);
            // Headers are written as a string-to-string table.
            builder.Write<string, string>("headers", this.headers);
            builder.Write("data", this.data, false);
        }

        public override void Deserialize(Parser parser)
        {
            this.hash = parser.ReadInt64("hash");
            this.uri = parser.ReadString("uri");
            // The parser fills a new HeaderTable; the as cast gives null if the table returned is
            // of another type.
            this.headers = parser.ReadTable<string, string>("headers", new HeaderTable()) as HeaderTable;
            this.data = parser.ReadBytes("data");
        }
    }
}
