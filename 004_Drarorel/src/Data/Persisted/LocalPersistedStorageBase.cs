using Drarorel.Utilities;

namespace Drarorel.Data.Persisted
{
    /// <summary>
    /// Implements a serilized / deserialized storage for local-device settings 
    /// </summary>
    public abstract class LocalPersistedStorageBase : PersistedStorageBase
	{
		
		protected LocalPersistedStorageBase(string section) : base(section)
        {
        }

        /// <summary>
        /// Get the persisted device unique identifier - used for anonymous login in case no user name or FB are available 
        /// </summary>
        /// <returns>device identifier</returns>
        public string GetUniqueIdentifier()
        {
            // A missing or empty value makes a new identifier, which is stored straight away so
            // later calls return the same one.
            string deviceIdentifier = GetString("Comm", "unique_id", string.Empty);
            if (StringUtil.IsNullOrEmpty(deviceIdentifier))
            {
                deviceIdentifier = GenerateUniqueIdentifier();
                Add("Comm", "unique_id", deviceIdentifier);
            }
            return deviceIdentifier;
        }

        /// <summary>
        /// Actually generate a unique identifier based on device specific information
        /// </summary>
        protected abstract string GenerateUniqueIdentifier();
    }
}
