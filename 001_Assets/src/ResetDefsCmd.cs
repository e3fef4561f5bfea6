/*
 * Deletes the cloud and local settings JSON files from the app's persistent data folder, checking
 * each first so a missing file is skipped.
 */
using System.IO;
using UnityEngine;

public class ResetDefsCmd : AbstractCommand
{
	public ResetDefsCmd ()
	{
	}

	protected override void Execute ()
	{
		string cloudSettingsPath = Path.Combine (Application.persistentDataPath, "CloudSettings.json");
		string localSettingsPath = Path.Combine (Application.persistentDataPath, "LocalSettings.json");
		if (File.Exists (cloudSettingsPath)) {
			File.Delete (cloudSettingsPath);
		}
		if (File.Exists (localSettingsPath)) {
			File.Delete (localSettingsPath);
		}
	}
}
