/*
 * Holds what a provider found out about one filename. The name is fixed at construction, while the
 * bundle entry, resource entry and cache location are set later through internal setters by
 * provider code such as FillResourceDetails.
 */
using UnityEngine;

using Drarorel.Multiplayer.Providers.ResourceSystem;
using Drarorel.Multiplayer.Providers.Models;

namespace Drarorel.SDK.Providers.ResourceSystem
{
    public class ResourceDetails : IResourceDetails
    {
        private string filename;
        private ResourceBundleInfo resourceBundleInfo;
        private ResourceInfo resourceInfo;
        private ResourcesCacheType foundInCache;

        public ResourceDetails(string filename)
        {
            this.filename = filename;
        }

        public ResourceDetails(string filename, ResourceBundleInfo resourceBundleInfo, ResourceInfo resourceInfo)
            : this(filename)
        {
            this.resourceBundleInfo = resourceBundleInfo;
            this.resourceInfo = resourceInfo;
        }

        public string Filename 
        {
            get
            {
                return this.filename;
            }
        }

        /// <summary>
        /// Null unless the manifest lists the file.
        /// </summary>
        public ResourceBundleInfo ResourceBundleInfo
        {
            get
            {
                return this.resourceBundleInfo;
            }
            internal set
            {
                this.resourceBundleInfo = value;
            }
        }

        public ResourceInfo ResourceInfo
        {
            get
            {
                return this.resourceInfo;
            }
            internal set
            {
                this.resourceInfo = value;
            }
        }

        /// <summary>
        /// Set by providers. The remote provider sets UnityObject when the file's bundle is already
        /// built.
        /// </summary>
        public ResourcesCacheType FoundInCache
        {
            get
            {
                return this.foundInCache;
            }
            internal set
            {
                this.foundInCache = value;
            }
        }


        /// <summary>
        /// Uses the same test as the providers: both entries must be set before bundle loading is
        /// chosen.
        /// </summary>
        public bool IsResourceBundle
        {
            get
            {
                return (this.resourceBundleInfo != null && this.resourceInfo != null);
            }
        }
    }
}
