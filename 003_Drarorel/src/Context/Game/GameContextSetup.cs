/*
 * Holds the session setup values passed at construction. The user's country and domain can later
 * be replaced from an IUser through Update, while the game ID is read live from
 * ApplicationManager.
 */
namespace Drarorel.Context.Game {
    using Drarorel.Principal;

    /// <summary>
    /// Context for server session.
    /// </summary>
    public class GameContextSetup {
        
        private string language;
        private string userDomain;
        private string userCountry;
        private string gameSettingsKey;
        private string clientVersion;
        private string sourceID;
        
        /// <summary>
        /// Language, settings key and client version are fixed from here on; only country and
        /// domain can change.
        /// </summary>
        public GameContextSetup(string language, string userDomain, string userCountry, string gameSettingsKey, string clientVersion) {
            this.language = language;
            this.userDomain = userDomain;
            this.userCountry = userCountry;
            this.gameSettingsKey = gameSettingsKey;
            this.clientVersion = clientVersion;
        }

        public string GameID {
            // Not stored; this reflects ApplicationManager.Key at each call.
            get { return ApplicationManager.Key; }
        }

        /// <summary> Gets the language. </summary>
        public string Language {
            get { return this.language; }
        }

        /// <summary> Gets the domain. </summary>
        public string UserDomain {
            get { return this.userDomain; }
        }

        /// <summary> Gets the country. </summary>
        public string UserCountry {
            get { return this.userCountry; }
        }

        public string GameSettingsKey {
            get { return this.gameSettingsKey; }
        }
        
        public string ClientVersion {
            get { return this.clientVersion; }
        }

        public string SourceID {
            get { return this.sourceID; }
        }

        /// <summary>
        /// A null user leaves the values unchanged. Otherwise, country takes the user's alpha-3
        /// geolocation code and domain takes the user's domain, even if those are null.
        /// </summary>
        public void Update(IUser user) {
            if (user == null) {
                return;
            }
            this.userCountry = user.GeoLocationAlpha3;
            this.userDomain = user.Domain;
        }
    }

}
