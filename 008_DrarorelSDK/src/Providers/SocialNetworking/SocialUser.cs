/*
 * Holds a social-network profile with its access token and avatar, and loads the avatar through
 * the resource provider. The profile fields are written and read as keyed string entries, and the
 * layout depends on the builder's or parser's version. A user counts as valid only with both a
 * name and an access token. Clearing the user blanks those two fields and removes the locally
 * stored settings entry.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Utilities;
using Drarorel.Diagnostics;
using Drarorel.Context;
using Drarorel.SDK.Utilities;
using Drarorel.Multiplayer.Providers.Models;
using UnityEngine;
using Drarorel.Runtime;
using Drarorel.ClientSDK.Core;
using Drarorel.Core;
using Logger = Drarorel.Diagnostics.Logger;

namespace Drarorel.SDK.Providers.SocialNetworking
{
    /// <summary>
    /// The avatar Texture and Sprite are filled only by UpdateAvatar and are not part of the
    /// serialized data.
    /// </summary>
    public class SocialUser : Serializable
    {
        private const string TAG = "SocialNetworking SocialUser data";

        #region PUBLIC INTERFACE

        public SocialUser()
        {
        }

        public string UserId { get; set; }

        public string AccessToken { get; set; }

        public DateTime AccessTokenExpiresAt { get; set; }

        public string Email { get; set; }

        public string Name { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string AvatarLink { get; set; }

        public string Locale { get; set; }

        public string Gender { get; set; }

        public Texture Avatar { get; set; }

        public Sprite AvatarSprite { get; set; }

        /// <summary>
        /// Only Name and AccessToken decide validity; an empty UserId or an expired
        /// AccessTokenExpiresAt does not matter here.
        /// </summary>
        public bool IsValid()
        {
            return StringUtil.IsNotNullOrEmpty(Name) && StringUtil.IsNotNullOrEmpty(AccessToken);
        }

        /// <summary>
        /// Blanking Name and AccessToken makes IsValid return false for this instance, as well as
        /// removing the stored copy.
        /// </summary>
        public void DeleteUserFromLocalCache()
        {
            Logger.WriteDebug(TAG, "DeleteUserFromLocalCache ");
            Name = string.Empty;
            AccessToken = string.Empty;
            // Removes the entry stored under "SocialUser" in the "facebook" section of local
            // settings.
            ContextContainer.LocalSettings.Remove("SocialUser", "facebook");
        }

        /// <summary>
        /// onFinish is dispatched exactly once. It gets true only when a sprite was loaded and
        /// stored, and false for an empty link, a runtime error, a missing result, or any
        /// exception, whether thrown synchronously or inside the completion handler.
        /// </summary>
        public void UpdateAvatar(Action<bool> onFinish)
        {
            try
            {
                Logger.WriteDebug(TAG, "UpdateAvatar " + this);

                // Without a link nothing is requested, and the caller still gets its false
                // completion.
                if (string.IsNullOrEmpty(AvatarLink))
                {
                    Helpers.Dispatch(onFinish, false);
                    return;
                }

                // Requests a Sprite with revalidation on, so a cached avatar is checked against
                // the server's Last-Modified and ETag values before being reused.
                ProviderContainer.GetResources()
                    .LoadUrlResourceAsync<Sprite>(AvatarLink, ResourceLoadCacheType.RemoveFromTempCacheAfterLoaded, true,
                        (RuntimeCompletionHandler<Sprite, ResourceProviderErrorTypes>)(
                            result =>
                            {
                                try
                                {
                                    // An error is checked before the result, so a completion
                                    // carrying an error is reported as failure even if it also has
                                    // a value.
                                    if (result.HasRuntimeError)
                                    {
                                        Helpers.Dispatch(onFinish, false);
                                    }
                                    else if (result.HasResult)
                                    {
                                        Logger.WriteDebug(TAG, "Avatar created sprite texture width=" + result.Result.texture.width);
                                        // Both properties are set from the same sprite, so Avatar
                                        // is always that sprite's texture.
                                        AvatarSprite = result.Result;
                                        Avatar = result.Result.texture;
                                        Helpers.Dispatch(onFinish, true);
                                    }
                                    else
                                    {
                                        Helpers.Dispatch(onFinish, false);
                                    }

                                }
                                catch (Exception e)
                                {
                                    Logger.WriteError(e);
                                    Helpers.Dispatch(onFinish, false);

                                }
                            }));

            }
            catch (Exception e)
            {
                Logger.WriteError(e);
                Helpers.Dispatch(onFinish, false);
            }
        }

        #endregion

        #region Overrides of Serializable

        /// <summary>
        /// Both branches write the same nine keys. Only versions older than V040400 add an empty
        /// TypeFullName entry.
        /// </summary>
        public override void Serialize(Builder builder)
        {
            if (builder.Version >= Drarorel.Multiplayer.VersionInfo.V040400)
            {
                builder.Write("name", Name);
                builder.Write("id", UserId);
                builder.Write("url", AvatarLink);
                builder.Write("accessToken", AccessToken);
                builder.Write("first_name", FirstName);
                builder.Write("last_name", LastName);
                builder.Write("email", Email);
                builder.Write("gender", Gender);
                builder.Write("locale", Locale);
            }
            else
            {
                builder.Write("name", Name);
                builder.Write("id", UserId);
                builder.Write("url", AvatarLink);
                builder.Write("accessToken", AccessToken);
                builder.Write("first_name", FirstName);
                builder.Write("last_name", LastName);
                builder.Write("email", Email);
                builder.Write("gender", Gender);
                builder.Write("locale", Locale);
                builder.Write("TypeFullName", string.Empty);
            }
        }

        /// <summary>
        /// Mirrors Serialize key for key, so a version's output reads back into the same
        /// properties.
        /// </summary>
        public override void Deserialize(Parser parser)
        {
            if (parser.Version >= Drarorel.Multiplayer.VersionInfo.V040400)
            {
                Name = parser.ReadString("name");
                UserId = parser.ReadString("id");
                AvatarLink = parser.ReadString("url");
                AccessToken = parser.ReadString("accessToken");
                FirstName = parser.ReadString("first_name");
                LastName = parser.ReadString("last_name");
                Email = parser.ReadString("email");
                Gender = parser.ReadString("gender");
                Locale = parser.ReadString("locale");
            }
            else
            {
                Name = parser.ReadString("name");
                UserId = parser.ReadString("id");
                AvatarLink = parser.ReadString("url");
                AccessToken = parser.ReadString("accessToken");
                FirstName = parser.ReadString("first_name");
                LastName = parser.ReadString("last_name");
                Email = parser.ReadString("email");
                Gender = parser.ReadString("gender");
                Locale = parser.ReadString("locale");
                // The value is read to stay in step with older data but is discarded.
                parser.ReadString("TypeFullName");
            }
        }

        #endregion
    }
}
