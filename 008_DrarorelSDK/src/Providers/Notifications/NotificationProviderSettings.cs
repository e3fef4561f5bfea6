/*
 * Notification provider settings: the sender id list and a check timeout in seconds, both stored
 * in the inherited key/value store.
 */
namespace Drarorel.SDK.Providers.Notifications
{
    using Drarorel.Collections;
    using Drarorel.Providers;

    public class NotificationProviderSettings : ProviderSettings
    {
        private string[] senderIDs;
        /// <summary>
        /// Read through GetValue, with no default supplied when the entry is missing.
        /// </summary>
        public CustomList SenderIds
        {
            get
            {
                return this.GetValue<CustomList>("senderIds");
            }

            set
            {
                this.Add("senderIds", value);
            }
        }

        /// <summary>
        /// Stored as a double under "checkTimeoutInSeconds" and narrowed to float on read, so an
        /// absent entry gives 10.0f.
        /// </summary>
        public float CheckTimeout
        {
            get
            {
                return (float)this.GetDouble("checkTimeoutInSeconds", 10);
            }

            set
            {
                this.Add("checkTimeoutInSeconds", value);
            }
        }
    }
}
