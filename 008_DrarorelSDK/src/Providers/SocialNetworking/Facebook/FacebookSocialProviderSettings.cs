#region Using Directives

using System;
using System.Collections.Generic;

using Drarorel.Collections;
using Drarorel.Providers;
using Drarorel.Utilities;

#endregion

namespace Drarorel.SDK.Providers.SocialNetworking.Facebook
{
    /// <summary>
    /// A <see cref="FacebookSocialProviderSettings"/> provider settings implementation.
    /// </summary>
    public class FacebookSocialProviderSettings : ProviderSettings
    {
        #region Fields
        /// <summary>
        /// The login permissions list.
        /// </summary>
        private List<string> loginPermissions;

        /// <summary>
        /// An <see cref="Action"/> to call when hiding the Unity games screen.
        /// </summary>
        public Action<bool> OnHideUnity;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FacebookSocialProviderSettings"/> class.
        /// </summary>
        public FacebookSocialProviderSettings() {}	
        #endregion
        #region Properties

        /// <summary>
        /// Gets the app ID.
        /// </summary>
        public string AppID => GetString("appId", string.Empty);

        /// <summary>
        /// Gets a value specifying whether <see langword="true"/> to enable cookies to allow the server to access the session; otherwise, <see langword="false"/>.
        /// </summary>
        public bool Cookie => GetBoolean("cookie", true);

        /// <summary>
        /// Gets a value specifying whether <see langword="true"/> to enable logging; otherwise, <see langword="false"/>.
        /// </summary>
        public bool Logging => GetBoolean("logging", true);

        /// <summary>
        /// Gets a value specifying whether <see langword="true"/> to check the login status; otherwise, <see langword="false"/>.
        /// </summary>
        public bool Status => GetBoolean("status", true);

        /// <summary>
        /// Gets a value specifying whether <see langword="true"/> to parse XFBML; otherwise, <see langword="false"/>.
        /// </summary>
        public bool Xfbml => GetBoolean("xfbml", false);

        /// <summary>
        /// Gets a value specifying whether <see langword="true"/> to immediately enable frictionless request experience; otherwise, <see langword="false"/>.
        /// </summary>
        public bool FrictionlessRequest => GetBoolean("frictionlessRequest", true);

        /// <summary>
        /// Gets the <see cref="string"/> url path to the channel file.
        /// </summary>
        public string ChannelUrl => GetString("channelUrl", string.Empty);

        /// <summary>
        /// Gets a value specifying whether <see langword="true"/> to enable puchase logging.
        /// </summary>
        public bool EnablePurchaseLogEvent => GetBoolean("enablePurchaseLogEvent", false);

        /// <summary>
        /// Gets the timeout in milliseconds to process social network responses.
        /// </summary>
        public int Timeout => GetInt32("timeout", 100);

        /// <summary>
        /// Gets a value specifying whether <see langword="true"/> to initialize the plugin with the provider; otherwise, <see langword="false"/>.
        /// </summary>
        public bool InitPluginWithProvider => GetBoolean("initPluginWithProvider", true);

        /// <summary>
        /// Gets the <see cref="FacebookSocialProvider.PermissionsCategory"/> enumeration containing the required permissions at login.
        /// </summary>
        public FacebookSocialProvider.PermissionsCategory LoginPermissionsEnum
        {
            get
            {
                var permissions = GetEnum<FacebookSocialProvider.PermissionsCategory>("loginPermissions");
                // An unset or zero flag value falls back to public profile, app friends and email,
                // so login never asks for an empty permission set.
                if (permissions == 0) permissions = FacebookSocialProvider.PermissionsCategory.PublicProfile | FacebookSocialProvider.PermissionsCategory.AppFriends | FacebookSocialProvider.PermissionsCategory.Email;
                return permissions;
            }
        }

        /// <summary>
        /// Gets the login permissions.
        /// </summary>
        /// <see href="https://developers.facebook.com/docs/facebook-login/permissions/"/>
        public List<string> LoginPermissions
        {
            get
            {
                // Built once from the flags and cached; later changes to the settings are not
                // reflected in this list.
                if (loginPermissions == null)
                {
                    loginPermissions = new List<string>();
                    FacebookSocialProvider.PermissionsCategory permissions = LoginPermissionsEnum;
                    // Each flag adds its own scope string in a fixed order: public_profile, then
                    // user_friends, then email.
                    if (FlagUtil.Contains(permissions, FacebookSocialProvider.PermissionsCategory.PublicProfile)) loginPermissions.Add("public_profile");
                    if (FlagUtil.Contains(permissions, FacebookSocialProvider.PermissionsCategory.AppFriends)) loginPermissions.Add("user_friends");
                    if (FlagUtil.Contains(permissions, FacebookSocialProvider.PermissionsCategory.Email)) loginPermissions.Add("email");
                }
                return loginPermissions;
            }
        }
        #endregion
    }
}
