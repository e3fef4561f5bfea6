namespace Drarorel.ClientSDK.Cloud {
    using UnityEngine;

    /// <summary>
    /// Immutable once built; all values are copied from the builder at construction.
    /// </summary>
    public class CloudConfiguration {

        /// <summary>
        /// The default configuration for cloudsave.
        /// </summary>
        public static readonly CloudConfiguration DefaultConfiguration = new Builder().Build();

        private readonly bool enableDebug;
        private readonly bool silentAuthentication;
        private readonly bool enableCloud;
        private readonly CloudProvider provider;

        /// <summary>
        /// Creates a cloudsave configuration from a given builder.
        /// </summary>
        /// <param name="builder">Builder.</param>
        private CloudConfiguration (Builder builder) {
            this.enableDebug = builder.HasEnableDebug();
            this.silentAuthentication = builder.IsSilentAuthentication();
            this.enableCloud = builder.HasEnableCloud();
            this.provider = builder.GetProvider();
        }

        /// <summary>
        /// The cloud save service to use.
        /// </summary>
        public CloudProvider Provider {
            get {
                return this.provider;
            }
        }

        /// <summary>
        /// Returning true if debug logging is enabled.
        /// </summary>
        public bool EnableDebug {
            get {
                return this.enableDebug;
            }
        }

        /// <summary>
        /// Returning true if cloud is enabled.
        /// </summary>
        public bool EnableCloud {
            get {
                return this.enableCloud;
            }
        }

        /// <summary>
        /// Returning true if silent authentication is enabled.
        /// </summary>
        public bool IsSilentAuthentication {
            get {
                return this.silentAuthentication;
            }
        }

        /// <summary>
        /// A builder for creating a <see cref="CloudConfiguration"/> object.
        /// </summary>
        public class Builder {

            /// <summary>
            /// Set this builder to create a CloudConfiguration with silent
            /// authentication.  Silent authentication will try and connect
            /// without asking the user to sign in.
            /// 
            /// Defaults to false.
            /// </summary>
            /// <returns>A reference to this configuration builder.</returns>
            public Builder EnableSilentAuthentication() {
                this.silentAuthentication = true;
                return this;
            }

            /// <summary>
            /// Returning true if silent authentication will be enabled.
            /// </summary>
            /// <returns><c>true</c>, if silent authentication is requested.</returns>
            internal bool IsSilentAuthentication() {
                return this.silentAuthentication;
            }
            private bool enabledDebug;
            private bool silentAuthentication;
            /// <summary>
            /// Cloud is on by default; only DisableCloud turns it off, and nothing here turns it
            /// back on.
            /// </summary>
            private bool enabledCloud = true;
            private CloudProvider provider = CloudProvider.Google;

            public Builder() {
            }

            /// <summary>
            /// Enables debug logging.
            /// </summary>
            /// <returns>A reference to the builder.</returns>
            public Builder EnableDebug() {
                this.enabledDebug = true;
                return this;
            }

            /// <summary>
            /// Disables using cloud operations.
            /// </summary>
            /// <returns>A reference to the builder.</returns>
            public Builder DisableCloud() {
                this.enabledCloud = false;
                return this;
            }

            /// <summary>
            /// Selects the cloud save service.
            /// </summary>
            /// <returns>A reference to the builder.</returns>
            public Builder UseProvider(CloudProvider provider) {
                this.provider = provider;
                return this;
            }

            internal CloudProvider GetProvider() {
                return this.provider;
            }

            /// <summary>
            /// Returning true if enabled debug logging.
            /// </summary>
            /// <returns><c>true</c>, if debug logging is enabled, <c>false</c> otherwise.</returns>
            internal bool HasEnableDebug() {
                return this.enabledDebug;
            }

            /// <summary>
            /// Returning true if configured to use the cloud.
            /// </summary>
            /// <returns><c>true</c>, if the cloud is used, <c>false</c> otherwise.</returns>
            internal bool HasEnableCloud() {
                return this.enabledCloud;
            }

            /// <summary>
            /// Builds a new CloudConfiguration from the specified options.
            /// </summary>
            /// <returns>The configuration.</returns>
            public CloudConfiguration Build() {
                // Each call gives a new snapshot; later builder changes do not affect
                // configurations already built.
                return new CloudConfiguration(this);
            }
        }
    }
}
