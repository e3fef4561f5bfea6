// Stands in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform, PlayGamesLocalUser):
// sign-in and cloud saves. There is no Google account on this machine: sign-in answers false, and
// every saved-game call answers AuthenticationError.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The social platform that Activate puts in Social.Active.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        private readonly PlayGamesLocalUser user;
        private readonly ISavedGameClient savedGame = new NoAccountSavedGameClient();

        private PlayGamesPlatform()
        {
            user = new PlayGamesLocalUser(this);
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        /// <summary>There is no client to set up, so the configuration changes nothing.</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
        }

        /// <summary>Makes this the platform behind Unity's Social API.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGame; }
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public string GetUserId()
        {
            return string.Empty;
        }

        public string GetUserDisplayName()
        {
            return string.Empty;
        }

        public string GetUserImageUrl()
        {
            return string.Empty;
        }

        public void SignOut()
        {
        }

        private sealed class NoAccountSavedGameClient : ISavedGameClient
        {
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
            }

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
            }

            public void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, System.Collections.Generic.List<ISavedGameMetadata>> callback)
            {
                callback(SavedGameRequestStatus.AuthenticationError, new System.Collections.Generic.List<ISavedGameMetadata>());
            }
        }
    }

    /// <summary>
    /// The player as Unity's Social.localUser; nobody can sign in here.
    /// </summary>
    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        public string userName
        {
            get { return platform.GetUserDisplayName(); }
        }

        public string id
        {
            get { return platform.GetUserId(); }
        }

        public bool authenticated
        {
            get { return platform.IsAuthenticated(); }
        }

        public bool underage
        {
            get { return false; }
        }

        public IUserProfile[] friends
        {
            get { return new IUserProfile[0]; }
        }

        public void Authenticate(Action<bool> callback)
        {
            Authenticate(callback, false);
        }

        /// <summary>Answers false: there is no Google account to sign in with, silently or not.</summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
