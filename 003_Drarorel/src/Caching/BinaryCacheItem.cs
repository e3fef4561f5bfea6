/*
 * Holds one binary cache entry: a byte array plus an optional metadata table, both replaceable
 * only from inside the assembly.
 */
namespace Drarorel.Caching
{
    using Drarorel.Collections;

    public class BinaryCacheItem : ICacheEntry
    {
        private byte[] bytes;
        private CustomTable metadata;

        public BinaryCacheItem()
        {
        }

        public BinaryCacheItem(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public BinaryCacheItem(byte[] bytes, CustomTable metadata)
        {
            this.bytes = bytes;
            this.metadata = metadata;
        }

        public byte[] Bytes { get { return this.bytes; } internal set { this.bytes = value; } }

        public CustomTable Metadata { get { return this.metadata; } internal set { this.metadata = value; } }

        /// <summary>
        /// True for a null array as well as a zero-length one; for example, new BinaryCacheItem()
        /// reports true.
        /// </summary>
        public bool IsNullOrEmpty { get { return this.bytes == null || this.bytes.Length == 0; } }
    }
}
