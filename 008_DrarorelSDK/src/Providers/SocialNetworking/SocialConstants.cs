/*
 * Collects string keys for social user data: the SocialUser key, Facebook Graph user field names,
 * and keys for the SDK's own user profile. Several keys share the same text, so they collide when
 * written into one dictionary.
 */
namespace Drarorel.SDK.Providers.SocialNetworking
{
    public static class SocialConstants
    {
        public const string SOCIAL_USER_SESSION = "SocialUser";

        // Opengraph user parameters
        public const string SOCIAL_USER_FACEBOOK = "facebook";

        public const string OG_ID = "id";
        public const string OG_FIRST_NAME = "first_name";
        public const string OG_GENDER = "gender";
        public const string OG_LAST_NAME = "last_name";
        public const string OG_LINK = "link";
        public const string OG_LOCALE = "locale";
        public const string OG_NAME = "name";
        public const string OG_TIMEZONE = "timezone";
        public const string OG_UPDATED_TIME = "updated_time";
        public const string OG_VERIFIED = "verified";
        public const string OG_EMAIL = "email";
        public const string OG_URL = "url";

        // User profile parameters
        public const string PROVIDER = "provider";
        public const string USERDATA = "userData";
        public const string PAYLOAD = "payload";

        /// <summary>
        /// USERNAME, EMAIL, FIRSTNAME, LASTNAME and GENDER hold the same text as OG_NAME, OG_EMAIL,
        /// OG_FIRST_NAME, OG_LAST_NAME and OG_GENDER, so profile data and Graph data keyed by them
        /// land on the same keys.
        /// </summary>
        public const string USER_ID = "user_id";
        /// <summary>
        /// Profile keys mix camelCase, such as accessToken and avatarLink, with snake_case, so each
        /// key must be used exactly as spelled.
        /// </summary>
        public const string ACCESS_TOKEN = "accessToken";
        public const string ACCESS_TOKEN_EXPIRES_AT = "accessTokenExpiresAt";
        public const string USERNAME = "name";
        public const string EMAIL = "email";
        public const string FIRSTNAME = "first_name";
        public const string LASTNAME = "last_name";
        public const string AVATAR = "avatarLink";
        public const string LOCATION = "location";
        public const string GENDER = "gender";
        public const string LANGUAGE = "language";
        public const string BIRTHDAY = "birthday";
        public const string PICTURE = "picture";
    }
}
