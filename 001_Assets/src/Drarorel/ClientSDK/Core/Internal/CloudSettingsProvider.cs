/*
 * Keeps a settings table as text in a local file under Unity's persistent data folder and, when
 * the cloud manager reports the cloud as available, in a cloud file of the same name. Loading runs
 * as a coroutine that waits for the cloud manager to finish updating, reads the cloud copy, and
 * falls back to the local file when the cloud gives no text. Loading ends by making data non-null
 * and calling onDone. savedData is shared by load and save and holds the last text known to be
 * stored, so saves with unchanged content are skipped.
 */
using System;
using System.Collections;
using System.IO;

using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Data.Persisted;

using UnityEngine;

namespace Drarorel.ClientSDK.Core.Internal
{
    /// <summary>
    /// Mechanism which stores data using storage.
    /// </summary>
    internal class CloudSettingsProvider : BaseStorageSettingsProvider
    {
        const string dataFileName = "CloudSettings.json";
        readonly string dataPath;
        /// <summary>
        /// Text last saved or loaded; SaveData compares against it, so unchanged data causes no
        /// cloud or disk write.
        /// </summary>
        string savedData;

        /// <summary>
        /// Creates provider to store data in given file on cloud and locally.
        /// </summary>
        public CloudSettingsProvider()
        {
            dataPath = Application.persistentDataPath + "/" + dataFileName;
        }

        protected override void SaveData()
        {
            try
            {
                Logger.WriteDebug("Cloud", "CloudSettingsProvider save");
                // Null or empty data is saved as an empty string rather than in its ToString form.
                string saveDataString = data.IsNullOrEmpty() ? string.Empty : data.ToString();

                if (savedData != saveDataString)
                {
                    savedData = saveDataString;

                    // The cloud copy is written only when the cloud is available, but the local
                    // file below is written either way.
                    if (Singleton<Cloud.CloudManager>.Instance.CheckCloudAvailability())
                    {
                        Singleton<Cloud.CloudManager>.Instance.SaveFileToCloud(dataFileName, saveDataString);
                    }

                    File.WriteAllText(dataPath, data.IsNullOrEmpty() ? string.Empty : data.ToString());
                }
            }
            catch (Exception e)
            {
                Logger.WriteError(e, "CloudSettingsProvider::Save");
            }
        }

        protected override void LoadData(Action onDone)
        {
            try
            {
                Logger.WriteDebug("Cloud", "CloudSettingsProvider load");
                SingletonMono<CoroutineManager>.Instance.RunCoroutine(TryGetSettingsFromCloud((text) => {
                    Logger.WriteDebug("Cloud", "TryGetSettingsFromCloud finished text from cloud: " + text);
                    try
                    {
                        // Null or empty text, which comes back when the cloud is unavailable or
                        // returned nothing, means the local file is used instead; if that file is
                        // missing, data stays as it was.
                        if (string.IsNullOrEmpty(text))
                        {
                            if (File.Exists(dataPath))
                            {
                                text = File.ReadAllText(dataPath);
                                data = CustomTable.Parse(text);
                            }
                        }
                        else
                        {
                            data = CustomTable.Parse(text);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.WriteError(e, "CloudSettingsProvider::Load");
                    }
                    finally
                    {
                        // if parse fails data may be left null
                        data = data ?? new CustomTable();
                        Logger.WriteDebug("Cloud", "CloudSettingsProvider onDone");
                        // Seeding savedData with the loaded text makes a SaveData call right after
                        // loading skip writing unless the text has changed.
                        savedData = data.ToString();
                        onDone();
                    }
                }));
            }
            catch (Exception e)
            {
                // Reached if starting the coroutine throws; onDone is then called at once here
                // instead of from the callback.
                Logger.WriteError(e, "CloudSettingsProvider::Load");
                // if parse fails data may be left null
                data = data ?? new CustomTable();
                onDone();
            }
        }

        IEnumerator TryGetSettingsFromCloud(Action<string> finished)
        {
            Logger.WriteDebug("Cloud", "CloudSettingsProvider TryGetSettingsFromCloud start");
            // Waits one frame before checking the cloud manager.
            yield return null;
            Logger.WriteDebug("Cloud", "CloudSettingsProvider try get setttings from cloud ");
            // Polls once per frame until the cloud manager reports IsCloudUpdated, with no
            // timeout.
            while(!Singleton<Cloud.CloudManager>.Instance.IsCloudUpdated)
            {
                yield return null;
            }

            if (!Singleton<Cloud.CloudManager>.Instance.CheckCloudAvailability())
            {
                Logger.WriteDebug("Cloud", "CloudSettingsProvider cloud is not available ");
                finished(string.Empty);
                yield break;
            }
            Logger.WriteDebug("Cloud", "CloudSettingsProvider document state: " + Singleton<Cloud.CloudManager>.Instance.GetDocumentState(dataFileName));
            string loadedText = null;
            bool loadingFinished = false;
            // LoadFileFromCloud reports through a callback, so the loadingFinished flag lets the
            // coroutine wait for it frame by frame.
            Singleton<Cloud.CloudManager>.Instance.LoadFileFromCloud(dataFileName, loadFileText =>
            {
                    loadedText = loadFileText;
                    loadingFinished = true;
            });

            while (!loadingFinished)
            {
                yield return null;
            }

            finished(loadedText);
        }
    }
}
