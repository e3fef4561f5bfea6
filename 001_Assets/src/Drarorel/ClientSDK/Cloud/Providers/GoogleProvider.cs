/*
 * Cloud provider built on Google Play Games saved games. Init activates the platform with saved
 * games enabled and signs the user in if needed. The sign-in result is reported through the
 * receiver's connection events, whose handlers raise update-files so CloudManager can leave its
 * not-yet-updated state. Saves open a snapshot with automatic conflict resolution and commit UTF-8
 * bytes with a slightly longer played time. Loads read a snapshot's bytes and dispatch the text,
 * or empty text on any failure. UpdateFiles lists the saved games once sign-in is no longer in
 * progress.
 */
namespace Drarorel.ClientSDK.Cloud.Providers
{
    using Drarorel.Diagnostics;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;

    public class GoogleProvider : IProvider
    {
        public static string TAG = "Cloud";
        private readonly CloudConfiguration configuration;
        /// <summary>
        /// True while an Authenticate call started by Init or Reinit has not called back;
        /// UpdateFiles reports false during that time.
        /// </summary>
        private bool waitingForAuth = false;
        private CloudManager manager;

        public GoogleProvider(CloudConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public void Init(CloudManager manager)
        {
            // The handlers are attached before sign-in starts, because an already signed-in user
            // triggers the connected event synchronously below.
            this.manager = manager;
            this.manager.Receiver.OnCloudConnected += this.HandleOnCloudConnected;
            this.manager.Receiver.OnCloudConnectedFailed += this.HandleOnCloudConnectedFailed;

            // Saved games must be enabled in the client configuration before Activate for the
            // SavedGame client to be usable.
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);

            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = configuration.EnableDebug;
            GooglePlayGames.PlayGamesPlatform.Activate();
            if (!UnityEngine.Social.localUser.authenticated)
            {
                waitingForAuth = true;
                Logger.WriteDebug(TAG, "Authenticating...");
                ((GooglePlayGames.PlayGamesLocalUser)UnityEngine.Social.localUser).Authenticate((bool success) =>
                    {
                        // Both outcomes raise a connection event, whose handler also dispatches
                        // update-files, and the dispatch below adds a second one.
                        waitingForAuth = false;
                        if (success == true)
                        {
                            Logger.WriteDebug(TAG, "Welcome " + Social.localUser.userName + " underage: " + Social.localUser.underage + " friends count = " + Social.localUser.friends.Length);
                            this.manager.Receiver.DispatchOnCloudConnected(string.Empty);
                        }
                        else
                        {
                            Logger.WriteDebug(TAG, "Authentication failed.");
                            this.manager.Receiver.DispatchOnCloudConnectedFailed(string.Empty);
                        }
                        this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
                    },configuration.IsSilentAuthentication); 
            }
            else
            {
                Logger.WriteDebug(TAG, "Social.localUser is authenticated.");
                // The connected handler dispatches update-files, and the next line raises it
                // again.
                this.manager.Receiver.DispatchOnCloudConnected(string.Empty);
                this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
            }
        }

        /// <summary>
        /// Sign-in here is never silent, and the callback reports the resulting authenticated state
        /// rather than the success flag. No update-files event is raised on this path.
        /// </summary>
        public void Reinit(Action<bool> finished)
        {
            if (!UnityEngine.Social.localUser.authenticated)
            {
                waitingForAuth = true;
                Logger.WriteDebug(TAG, "Authenticating...");
                ((GooglePlayGames.PlayGamesLocalUser)UnityEngine.Social.localUser).Authenticate((bool success) => {
                    waitingForAuth = false;
                    finished(UnityEngine.Social.localUser.authenticated);
                }, false);
            }
            else
            {
                Logger.WriteDebug(TAG, "Social.localUser is authenticated.");
                this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
                finished(true);
            }
        }

        public void Done()
        {
            // Sign-out is skipped with a warning when no user is signed in.
            if (!Social.localUser.authenticated)
            {
                Logger.WriteWarning(TAG, "Social user is not authenticated");
                return;
            }

            ((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
        }

        public void SaveFileToCloud(string fileName, string content)
        {
            if (!Social.localUser.authenticated)
            {
                Logger.WriteWarning(TAG, "Social user is not authenticated");
                return;
            }
            GooglePlayGames.BasicApi.SavedGame.ISavedGameClient openedClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
            // The snapshot is opened before writing; with UseLongestPlaytime, a conflict keeps the
            // version with the longest played time.
            openedClient.OpenWithAutomaticConflictResolution(fileName, GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, (GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game) =>
            {
                if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
                {
                    Logger.WriteDebug(TAG, "SaveFileToCloud Success game  " + game.ToString());
                    byte[] dataToSave = Encoding.UTF8.GetBytes(content);
                    // One second is added, e.g. 2:10:05 becomes 2:10:06, so this commit's played
                    // time exceeds the snapshot it replaces.
                    TimeSpan totalTimePlayed = game.TotalTimePlayed.Add(new TimeSpan(0, 0, 1));
                    Logger.WriteDebug(TAG, "SaveFileToCloud total played time " + totalTimePlayed);
                    this.SaveGame(game, dataToSave, totalTimePlayed);
                }
                else
                {
                    Logger.WriteWarning(TAG, "SaveFileToCloud ERROR" + status);
                }
            });
        }

        public void LoadFileFromCloud(string fileName)
        {
            // Dispatches empty text when not signed in, so a load waiting in CloudManager completes.
            if (!Social.localUser.authenticated)
            {
                Logger.WriteWarning(TAG, "Social user is not authenticated");
                this.manager.Receiver.DispatchOnFileLoaded(string.Empty);
                return;
            }
            GooglePlayGames.BasicApi.SavedGame.ISavedGameClient openedClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
            // Every failure path below dispatches empty text, so the manager's pending load always
            // gets an answer.
            openedClient.OpenWithAutomaticConflictResolution(fileName, GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, (GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game) =>
                {
                    if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
                    {
                        // The read needs the metadata returned by the open call.
                        openedClient.ReadBinaryData(game, (GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus s, byte[] data) =>
                        {
                            if (s == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
                            {
                                Logger.WriteDebug(TAG, "LoadFileFromCloud Success" + game.ToString());
                                string text = Encoding.Default.GetString(data);
                                Logger.WriteDebug(TAG, "LoadFileFromCloud data=" + text);
                                this.manager.Receiver.DispatchOnFileLoaded(text);
                            }
                            else
                            {
                                Logger.WriteWarning(TAG, "LoadFileFromCloud ERROR " + s);
                                this.manager.Receiver.DispatchOnFileLoaded(string.Empty);
                            }
                        });
                    }
                    else
                    {
                        Logger.WriteWarning(TAG, "LoadFileFromCloud ERROR " + status);
                        this.manager.Receiver.DispatchOnFileLoaded(string.Empty);
                    }
                });
        }

        public bool CheckCloudAvailability()
        {
            // Reflects only the Play Games sign-in state.
            return GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated();
        }

        public CloudManager.CloudDocumentState GetDocumentState(string fileName)
        {
            return CloudManager.CloudDocumentState.Unknow;
        }

        public string GetCloudDocumentsUrl()
        {
            return string.Empty;
        }

        /// <summary>
        /// Reports false while sign-in is pending or no user is signed in. Otherwise it reports
        /// true only when at least one saved game exists, e.g. an empty list gives false even
        /// though the fetch was answered.
        /// </summary>
        public void UpdateFiles(Action<bool> finished)
        {
            Logger.WriteDebug(TAG, "UpdateFiles has started");
            if (waitingForAuth)
            {
                finished(false);
                return;
            }
            if (!Social.localUser.authenticated)
            {
                Logger.WriteWarning(TAG, "Social user is not authenticated");
                finished(false);
				return;
            }
            GooglePlayGames.BasicApi.DataSource source = GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork;
            GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.FetchAllSavedGames(source, (GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus s, System.Collections.Generic.List<GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata> metadata) =>
                {
					Logger.WriteDebug(TAG, "FetchAllSavedGames metadat count:" + metadata.Count + " SavedGameRequestStatus:"+ s.ToString());
					foreach(GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata m in metadata) {
						Logger.WriteDebug(TAG , "Saved game " + m.Filename + " isOpen " +  m.IsOpen + " totalPlayedTime" + m.TotalTimePlayed +  " "  + m.ToString() );
					}
                    
                    // Update-files is raised whatever status the fetch returned.
                    this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
                    finished(metadata.Count > 0);

                });       
        }


        /// <summary>
        /// Both connection handlers raise update-files, so a sign-in result always marks the
        /// manager's cloud as updated.
        /// </summary>
        private void HandleOnCloudConnected(string text)
        {
            Logger.WriteDebug(TAG, "HandleOnCloudConnected() text=" + text);
            this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
        }

        private void HandleOnCloudConnectedFailed(string text)
        {
            Logger.WriteDebug(TAG, "HandleOnCloudConnectedFailed() text=" + text);
            this.manager.Receiver.DispatchOnUpdateFiles(string.Empty);
        }

        /// <summary>
        /// Read by CloudManager into DebugInfo; the user id, image URL and display name are
        /// included only when a user is signed in.
        /// </summary>
        public override string ToString()
        {
            if (Social.localUser.authenticated)
            {
                return string.Format("\n Google services available: {0} " +
                    "\n authenticated {1} " +
                    "\n userId: {2} " +
                    "\n avatarURL: {3} " +
                    "\n name: {4}",
                    Device.Instance.IsGooglePlayServicesAvailable(),
                    GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated(),
                    GooglePlayGames.PlayGamesPlatform.Instance.GetUserId(),
                    GooglePlayGames.PlayGamesPlatform.Instance.GetUserImageUrl(),
                    GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName());
            }
            else
            {

                return string.Format("\n Google services available: {0} ",
                    Device.Instance.IsGooglePlayServicesAvailable());
            }
        }

        /// <summary>
        /// Commits the bytes together with the new played time and a description holding the local
        /// time; the commit result is only logged.
        /// </summary>
        private void SaveGame(GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime)
        {
            GooglePlayGames.BasicApi.SavedGame.ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
            GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder builder = new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder();
            builder = builder
                .WithUpdatedPlayedTime(totalPlaytime)
                .WithUpdatedDescription("Saved game at " + DateTime.Now);
            GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate updatedMetadata = builder.Build();
            savedGameClient.CommitUpdate(game, updatedMetadata, savedData, (GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata g) =>
                {
                    if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
                    {
                        Logger.WriteDebug(TAG, "OnSavedGameCommit Success game  " + game.ToString());
                    }
                    else
                    {
                        Logger.WriteWarning(TAG, "OnSavedGameCommit ERROR " + status);
                    }
                });
        }
    }
}
