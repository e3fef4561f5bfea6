/*
 * Persisted "LocalSettings" store for one server type, where section "SDK" with key "Ads_LastTime"
 * is stored as "SDK#Ads_LastTime".
 */
namespace Drarorel.SDK.Data.Persisted
{
    public class LocalSettingsStorage : LocalPersistedStorage
    {
        public LocalSettingsStorage(GameServerType serverType) : base(serverType, "LocalSettings")
        {
        }

        protected override string GetSectionKey(string section, string key)
        {
            return section + "#" + key;
        }
    }
}
