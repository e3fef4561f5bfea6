using System.Collections.Generic;
using Helpshift;

namespace Assets.ClientSDK.Support.Helpshift
{
	/// <summary>
	/// Help shift plugin wrap.
	/// On android can be used with proguard as example:
	///# Proguard Rules for Helpshift SDK
	///-keep @interface com.helpshift.util.PublicApi
	///-keepclasseswithmembers class * {
	///    @com.helpshift.util.PublicApi <methods>;
	///}
	/// </summary>
	public class HelpShiftPluginWrap
	{
		private HelpshiftSdk help;
		private readonly string hsCustomMetadataKey = string.Empty;

		public HelpShiftPluginWrap()
		{
			// The Helpshift SDK expects this key to hold the custom metadata in the config map.
			hsCustomMetadataKey = "hs-custom-metadata";
		}

		/// <summary>
		/// OnInit must run before any other method, because every other method uses help.
		/// </summary>
		public void OnInit(string apiKey, string domainName, string appId, long user, System.Collections.Generic.Dictionary<string, object> configMap)
		{
			help = HelpshiftSdk.getInstance();
			help.install(apiKey, domainName, appId, configMap);
			// The numeric user ID is sent as its decimal string.
			help.setUserIdentifier(user.ToString());
		}

		public void SetUserIdentifier(long user)
		{
			help.setUserIdentifier(user.ToString());
		}

		public void ShowConversation(System.Collections.Generic.Dictionary<string, object> configMap)
		{
			help.showConversation(configMap);
		}

		public void ShowConversation(Dictionary<string, object> metadata, Dictionary<string, object> customMetadata)
		{
			ShowConversation(CreateConfigMap(metadata, customMetadata));
		}

		public void ShowFAQs(System.Collections.Generic.Dictionary<string, object> dict)
		{
			help.showFAQs(dict);
		}

		public void ShowSingleFAQ(string articleID)
		{
			help.showSingleFAQ(articleID);
		}

		public void UpdateMetadata(Dictionary<string, object> dict)
		{
			help.updateMetaData(dict);
		}

		public System.Collections.Generic.Dictionary<string, object> CreateConfigMap(Dictionary<string, object> metadata, Dictionary<string, object> customMetadataToMerge)
		{
			// The caller's metadata dictionary is changed in place and then put into the map, so
			// the caller sees the merged keys.
			MergeMetadata(metadata, customMetadataToMerge);

			System.Collections.Generic.Dictionary<string, object> configMap = new System.Collections.Generic.Dictionary<string, object>();
			configMap.Add(hsCustomMetadataKey, metadata); // Add the already preset custommetadata we orginally wanted
			return configMap;
		}

		/// <summary>
		/// When a key exists in both, the custom value wins. A null metadata dictionary throws once
		/// there is something to merge.
		/// </summary>
		private void MergeMetadata(Dictionary<string, object> metadata, Dictionary<string, object> customMetadata)
		{
			if (customMetadata != null)
			{
				// Merge in the es custom meta data
				foreach (KeyValuePair<string, object> kvp in customMetadata)
				{
					if (!metadata.ContainsKey(kvp.Key))
					{
						metadata.Add(kvp.Key, kvp.Value);
					}
					else
					{ // Already has this key, override it
						metadata[kvp.Key] = kvp.Value;
					}
				}
			}
		}
	}
}
