/*
 * Keeps a settings table in a JSON file under ConfigUtil.ApplicationPath, with one file per game
 * server type. LoadData reads and parses the file into a table and records its text as the last
 * saved content. When the file is absent or loading throws, it falls back to an empty table.
 * SaveData serializes the table and writes the file only when the text differs from that record,
 * so unchanged settings cause no disk write. Both methods are overrides, and the base class
 * decides when they run. The loaded table is handed to the base through the shared data field.
 */
using Drarorel.Collections;
using Drarorel.Serialization;
using UnityEngine;
using Drarorel.Core;
using System.IO;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Utilities;
using System;
using Drarorel.Data.Persisted;
using Logger = Drarorel.Diagnostics.Logger;

namespace Drarorel.SDK.Data.Persisted
{
    public class LocalPersistedStorage : LocalPersistedStorageBase
    {
        const string TAG = "LocalSettingsProvider";

        private CustomTable originalData;
        private string savedData;

        /// <summary>
        /// With the default section, Live gives "LocalSettings.json" and Test gives
        /// "LocalSettings_Test.json".
        /// </summary>
        public LocalPersistedStorage(GameServerType serverType, string section = "LocalSettings") : base(section)
        {
            var settingsFile = Section;
            if (serverType != GameServerType.Live)
            {
                settingsFile += "_" + serverType.ToString() + ".json";
            }
            else
            {
                settingsFile += ".json";
            }
            persistedPath = Path.Combine(ConfigUtil.ApplicationPath, settingsFile);
        }

        protected override void SaveData()
        {
            try
            {
                // A null or empty table serializes to an empty string, so clearing every setting
                // writes an empty file.
                string content = CustomTable.IsNullOrEmpty(originalData) ? string.Empty : Serializer.ToString(originalData, ContextContainer.CommunicatorSettings.ProtocolVersion);
                // The write is skipped when the text matches what was last loaded or written.
                if (content != savedData)
                {
                    savedData = content;
                    FileUtil.WriteAllText(persistedPath, content, true);
                }
            }
            catch (Exception ex) { Logger.WriteError(ex, TAG, "Save failed"); }
        }

        protected override void LoadData()
        {
            try
            {
                if (FileUtil.FileExists(persistedPath))
                {
                    var content = FileUtil.ReadAllText(persistedPath);
                    originalData = CustomTable.Parse(content);
                }
                else
                {
                    data = new CustomTable();
                }

            }
            catch (Exception ex) { Logger.WriteError(ex, TAG, "Load fail"); }
            finally
            {
                // The finally block runs after a successful read, a missing file or an exception,
                // so data is never left null.
                if (originalData == null)
                {
                    originalData = new CustomTable();
                }
                // This sets the baseline that SaveData compares against.
                savedData = originalData.ToString();
                this.data = originalData;
            }
        }

		protected override string GenerateUniqueIdentifier()
		{
            // Joins the current UTC tick count and ApplicationFrameworkCore.RealtimeSinceStartup
            // with an underscore.
            return DateTime.UtcNow.Ticks + "_" + ApplicationFrameworkCore.RealtimeSinceStartup;
		}
    }
}
