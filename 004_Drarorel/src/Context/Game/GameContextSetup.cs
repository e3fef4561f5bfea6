using Drarorel.Collections;
using Drarorel.Core;
using Drarorel.Principal;

namespace Drarorel.Context.Game
{
    /// <summary>
    /// Holds the game context setup data that is used to configure a new session
    /// </summary>
    public class GameContextSetup
    {
        /// <summary>
        /// The public game access ID- this together with the domain will identify the environment the player is playing in
        /// </summary>
        public string GameID
        {
            // Read from ApplicationManager on every access; it is not captured at construction.
            get { return ApplicationManager.Key; }
        }

        /// <summary>
        /// Get/set the player's language (eg. EN, RO, DE etc.)
        /// </summary>
        public string Language
        {
            get { return language; }
            set { language = value; }
        }

        /// <summary>
        /// Get the player's platform for the device he is playing the game on
        /// </summary>
        public byte Platform
        {
            get { return platform; }
        }

        /// <summary>
        /// The server domain
        /// </summary>
        public string UserDomain
        {
            get { return userDomain; }
        }

        /// <summary>
        /// The player's location in ALPHA-3 format. e.g. uk, en -> ENG
        /// </summary>
        public string UserCountry
        {
            get { return userCountry; }
        }

        /// <summary>
        /// The login settings key previously obtained from server or saved
        /// </summary>
        public string GameSettingsKey
        {
            get { return gameSettingsKey; }
        }

        /// <summary>
        /// The game client version sent to server
        /// </summary>
        public string ClientVersion
        {
            get { return clientVersion; }
        }

        /// <summary>
        /// The source id of the game. Configured by the client and used for returning the source id value in 
        /// MessageDataInit
        /// </summary>
        public string SourceID
        {
            get { return sourceID; }
        }

        /// <summary>
        /// Additional OS/Device information data
        /// </summary>
        public CustomTable DeviceInfo
        {
            get { return deviceInfo; }
            set { deviceInfo = value; }
        }





        private string language;
        private byte platform;
        private string userDomain;
        private string userCountry;
        private string gameSettingsKey;
        private string clientVersion;
        private string sourceID;
        private CustomTable deviceInfo;





        public GameContextSetup(string language, string userDomain, string userCountry, string gameSettingsKey, string clientVersion, byte platform, CustomTable deviceInfo = null)
        {
			// game setup related
			this.language = language;
			// devide related

            this.userDomain = userDomain;
            this.userCountry = userCountry;
            this.gameSettingsKey = gameSettingsKey;
            this.clientVersion = clientVersion;
            this.platform = platform;
            this.deviceInfo = deviceInfo;
		}


        /// <summary>
        /// Update the GameContext object with an IUser (populate country and domain fields)
        /// </summary>
        public void Update(IUser user)
        {
            if (user != null)
            {
                // Only a non-null user overwrites country and domain; null values on the user
                // still replace the stored ones.
                this.userCountry = user.GeoLocationAlpha3;
                this.userDomain = user.Domain;
            }
        }
    }
}
