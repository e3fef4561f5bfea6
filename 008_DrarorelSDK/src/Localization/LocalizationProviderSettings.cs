/*
 * Declares a localization settings type that holds no data; its only member is a public
 * parameterless constructor.
 */
using Drarorel.Collections;
using Drarorel.SDK.Localization.Internal;
using Drarorel.Serialization;

namespace Drarorel.SDK.Localization
{
    public class LocalizationProviderSettings
    {
        #region Constructor

        public LocalizationProviderSettings()
        {
            
        }
        #endregion    
	}
}
