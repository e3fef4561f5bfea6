/*
 * Saves the provider's settings table as text in a file under Unity's persistent data path, and
 * reads and parses it back on load. GetPath builds the file path on first use and caches it.
 * LoadData leaves a non-null table and calls its completion callback on every path: when the file
 * is missing, when reading or parsing throws, and on success.
 */
#region usings

using Drarorel.Collections;
using Drarorel.ClientSDK.Core;
using UnityEngine;
using Drarorel.Data.Persisted;

#endregion

namespace Drarorel.ClientSDK.Core.Internal
{
	internal class LocalSettingsProvider : BaseStorageSettingsProvider
	{
		#region fields

		string dataPath;

		#endregion

		#region ISettingsProvider implementation

		protected override void SaveData()
		{
			//Add "data" into LocalStore.
			string dataString = CustomTable.IsNullOrEmpty(data) ? string.Empty : data.ToString();

			try {
				Drarorel.Diagnostics.Logger.WriteDebug("LocalSettingsProvider.SaveData", "Writing local data to localstore: " + GetPath());
				System.IO.File.WriteAllText(GetPath(), dataString);
			} catch (System.Exception ex) {
				Drarorel.Diagnostics.Logger.WriteError(ex, "LocalSettingsProvider::Save");
			}
		}

		protected override void LoadData(System.Action onDone)
		{			
			try {
				Drarorel.Diagnostics.Logger.WriteDebug("LocalSettingsProvider.LoadData", "Loading local data from localstore: " + GetPath());
				if (!System.IO.File.Exists(GetPath())) {
					data = new CustomTable();
					// This return still passes through the finally block, so onDone is called here
					// too.
					return;
				}

				string dataString = System.IO.File.ReadAllText(GetPath());
				data = CustomTable.Parse(dataString);
			} catch (System.Exception ex) {
				Drarorel.Diagnostics.Logger.WriteError(ex, "LocalSettingsProvider::Load");
			} finally {
                // Covers a read or parse that threw before assigning, or a parse that left data
                // null.
                if (data == null) {
                    data = new CustomTable();
                }
                onDone();
            }
		}

		#endregion

		string GetPath()
		{
			if (dataPath == null) {
				// The path is built once and cached, so later calls reuse the same string.
				dataPath = UnityEngine.Application.persistentDataPath + "/LocalSettings.json";
			}
			return dataPath;
		}
	}
}
