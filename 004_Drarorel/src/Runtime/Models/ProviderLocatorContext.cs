using System;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Principal;
using Drarorel.Providers;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Models {
    /// <summary>
    /// Locator entry for one provider, holding the lookup types it is filed under and the settings
    /// passed to Init.
    /// </summary>
    public class ProviderLocatorContext : LocatorContext<IProvider> {
        public Type providerType = null;
		public CustomTable localSettings = null;
        public string section = null;       //name of provider settings section which can be find in main configuration sections
		public Collection<Type> interfaceTypes = null;
		public Collection<Type> aliasTypes = null;
        public bool forceInitOnApplicationStart = false;

        internal ProviderLocatorContext(LocatorMode mode, Func<IProvider> creator, Action<IProvider> resetter)
            : base(mode, creator, resetter) {
        }

        internal IProvider Singleton { get { return singleton; } }

        /// <summary>
        /// Only Singleton mode is handled; any other mode throws NotSupportedException.
        /// </summary>
        public override IProvider CreateInstance() {
            switch (this.mode) {
                case LocatorMode.Singleton:
                    if (this.singleton == null) {
                        IProvider created = null;
                        // Checked again under the lock so two threads racing here still create
                        // only one instance.
                        lock (this) {
                            if (this.singleton == null) {
                                this.singleton = created = this.Create();
                                this.instanceOf = created.GetType();
                            }
                        }
						// Only the call that created the instance runs Init. Init stays outside the
						// lock, as a provider's Init may wait for the main thread.
						if (created != null) created.Init(localSettings);
					}
                    return singleton;
            }
            throw new NotSupportedException();
        }
    }
}
