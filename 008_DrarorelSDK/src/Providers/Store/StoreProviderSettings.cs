/*
 * Reads and writes store provider options as keyed values in the settings table, each with a
 * default used when the key is absent.
 */
namespace Drarorel.SDK.Providers.Store
{
    using Drarorel.Collections;
    using Drarorel.Providers;
    using Drarorel.Utilities;

    public class StoreProviderSettings : ProviderSettings
    {
        /// <summary>
        /// Static and read from global configuration, so it does not come from any settings
        /// instance; the default is false.
        /// </summary>
        public static bool IsSandbox
        {
            get
            {
                return ConfigUtil.GetBoolean("payment.sandbox", false);
            }
        }

        /// <summary>
        /// Stored under the testMode key.
        /// </summary>
        public bool EnableLogging
        {
            get
            {
                return this.GetBoolean("testMode", false);
            }
            set
            {
                this.Add("testMode", value);
            }
        }

        /// <summary>
        /// Server verification defaults to true when the key is absent.
        /// </summary>
        public bool IsServerVerified
        {
            get
            {
                return this.GetBoolean("serverVerification", true);
            }
            set
            {
                this.Add("serverVerification", value);
            }
        }

        public string StoreId
        {
            get
            {
                return this.GetString("appleStoreId", string.Empty);
            }
            set
            {
                this.Add("appleStoreId", value);
            }
        }

        public string PublicKey
        {
            get
            {
                return this.GetString("publicKey", string.Empty);
            }
            set
            {
                this.Add("publicKey", value);
            }
        }

        /// <summary>
        /// Falls back to CustomTable.Empty, so callers never receive null.
        /// </summary>
        public CustomTable CurrencySymbols
        {
            get
            {
                return this.GetTable("currencySymbols") ?? CustomTable.Empty;
            }
            set
            {
                this.Add("currencySymbols", value);
            }
        }
    }
}
