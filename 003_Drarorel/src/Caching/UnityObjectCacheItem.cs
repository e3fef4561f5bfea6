/*
 * Holds one cache entry that references a Unity object, with an optional metadata table; both can
 * be replaced only from inside the assembly.
 */
namespace Drarorel.Caching
{
    using Drarorel.Collections;
    using UnityEngine;

    public class UnityObjectCacheItem : ICacheEntry
    {
        /// <summary>
        /// Object resolves to UnityEngine.Object through the using directive, so any Unity asset
        /// fits.
        /// </summary>
        private Object data;
        private CustomTable metadata;

        public UnityObjectCacheItem()
        {
        }

        public UnityObjectCacheItem(Object data)
        {
            this.data = data;
        }

        public UnityObjectCacheItem(Object data, CustomTable metadata)
        {
            this.data = data;
            this.metadata = metadata;
        }

        public Object Data { get { return this.data; } internal set { this.data = value; } }

        public CustomTable Metadata { get { return this.metadata; } internal set { this.metadata = value; } }
    }
}
