/*
 * Holds one social user's profile, access token and avatar. Parse lets a provider fill the fields,
 * starts an avatar download, then stores the user in the settings manager under fixed keys.
 * Serialize and Deserialize use matching keys for the profile fields, the token and the provider
 * type name. The token expiry, the avatar texture and the sprite are not written, so a restored
 * user has a default expiry and no avatar until UpdateAvatar runs again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Drarorel.Serialization;
using Drarorel.Collections;
using Drarorel.ClientSDK.Core;
using Drarorel.SDK.Utilities;
using Drarorel.ClientSDK.SocialNetworking.Providers;
using Drarorel.Context;
using Drarorel.Data.Persisted;
using Drarorel.Diagnostics;

namespace Drarorel.ClientSDK.SocialNetworking.Providers {
    /// <summary>
    /// Implements ISerializable, which lets the settings manager store and restore it.
    /// </summary>
    public class SocialUser : ISerializable {

        private const string TAG = "SocialNetworking SocialUser data";

        #region FIELDS

        // part of serialization/deserialization => public { get; set; }
        public Type ProviderType { get; set; }
        public string UserId { get; set; }
        public string AccessToken { get; set; }
        /// <summary>
        /// Not written by Serialize, so after Deserialize this is the default DateTime.
        /// </summary>
        public DateTime AccessTokenExpiresAt { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AvatarLink { get; set; }
        public string Locale { get; set; }
        public string Gender { get; set; }
        /// <summary>
        /// Avatar and AvatarSprite are set only by the UpdateAvatar callback.
        /// </summary>
        public Texture Avatar { get; set; }
        public Sprite AvatarSprite { get; set; }
        /// <summary>
        /// Handle of this user's running avatar download, kept so a new UpdateAvatar can stop it
        /// first.
        /// </summary>
        private Coroutine avatarCoroutine;
        #endregion

        #region CONSTRUCTOR

        public SocialUser() { }

        /// <summary>
        /// Unlike Parse, a null provider throws here, because the log line calls provider.GetType()
        /// first.
        /// </summary>
        public SocialUser(AbstractSocialProvider provider, string json, Action<bool> onFinish) {
            Logger.WriteDebug(TAG, "Create " +  provider.GetType().ToString() + " social user from json");
            Parse(provider, json, onFinish);
        }

        #endregion CONSTRUCTOR

        #region METHODS

        /// <summary>
        /// ProviderType is set before storing so that Serialize can write its FullName. The key
        /// triple (User, "SocialUser", "facebook") does not depend on the provider. The method
        /// always returns true.
        /// </summary>
        private bool SaveUserToLocalCache(AbstractSocialProvider provider) {
            ProviderType = provider.GetType();
            ContextContainer.SettingsManager.Add(ProviderTypes.User, "SocialUser", "facebook", this);
            Logger.WriteDebug(TAG, "SaveUserToLocalCache " + ToString());
            return true;
        }

        public bool IsValid() {
            // A null or empty Name or AccessToken counts as invalid.
            return (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(AccessToken));
        }

        /// <summary>
        /// Clearing Name and AccessToken makes IsValid false on this instance as well. The remove
        /// uses the same key triple that SaveUserToLocalCache writes.
        /// </summary>
        public void DeleteUserFromLocalCache() {
            Logger.WriteDebug(TAG, "DeleteUserFromLocalCache ");
            Name = String.Empty;
            AccessToken = String.Empty;
            ContextContainer.SettingsManager.Remove(ProviderTypes.User, "SocialUser", "facebook");
        }

        /// <summary>
        /// The provider fills the fields first, so UpdateAvatar sees the new AvatarLink. The save
        /// happens right after the download starts, without waiting for it. A null provider does
        /// nothing, and onFinish is never called.
        /// </summary>
        public void Parse(AbstractSocialProvider provider, string json, Action<bool> onFinish) {
            if (provider != null) {
                provider.Parse(this, json);
                UpdateAvatar(onFinish);
                SaveUserToLocalCache(provider);
            }
        }

        public void UpdateAvatar(Action<bool> onFinish) {
            Logger.WriteDebug(TAG, "UpdateAvatar " + ToString());
            // Stops this user's earlier download, so an older callback cannot replace the new
            // avatar or call an earlier onFinish.
            if (avatarCoroutine != null) {
                SingletonMono<CoroutineManager>.Instance.KillCoroutine(avatarCoroutine);
                avatarCoroutine = null;
            }
            // With no link, onFinish(false) runs at once, and any earlier Avatar or AvatarSprite
            // is kept.
            if (string.IsNullOrEmpty(AvatarLink)) {
                onFinish(false);
                }
            else {
                avatarCoroutine = SingletonMono<CoroutineManager>.Instance.RunCoroutine(
                    ImageHelpers.LoadPictureEnumerator(AvatarLink, (success, sprite) =>
                    {
                        Logger.WriteDebug(TAG, "Avatar created ");
                        AvatarSprite = sprite;
                        // A null sprite leaves Avatar null, and onFinish still runs.
                        Avatar = sprite != null ? sprite.texture : null;
                        onFinish(success);

                    }));
            }
            }

        #endregion  METHODS

        public override string ToString() {
            // The token is shown as "***" when set and "<empty>" otherwise, so logs never print
            // it.
            return String.Format("SocialUser: userId: {0}, name: {1}, token: {2}, avatarLink: {3}, email: {4}, providerType: {5}", this.UserId, this.Name, string.IsNullOrEmpty(this.AccessToken) ? "<empty>" : "***", this.AvatarLink, this.Email, this.ProviderType);
        }

        /// <summary>
        /// Most keys match the Facebook profile JSON names; url, accessToken and TypeFullName do
        /// not. ProviderType must be set, which SaveUserToLocalCache does. On an instance that was
        /// never parsed, ProviderType.FullName would throw.
        /// </summary>
        public void Serialize(Builder builder) {
            builder.Write("name", Name);
            builder.Write("id", UserId);
            builder.Write("url", AvatarLink);
            builder.Write("accessToken", AccessToken);
            builder.Write("first_name", FirstName);
            builder.Write("last_name", LastName);
            builder.Write("email", Email);
            builder.Write("gender", Gender);
            builder.Write("locale", Locale);
            builder.Write("TypeFullName", ProviderType.FullName);
            Logger.WriteDebug(TAG, "Serialize done " + ToString());
        }

        /// <summary>
        /// Reads the same keys Serialize writes. Type.GetType with a name that has no assembly part
        /// finds only types in the calling assembly or mscorlib, and otherwise returns null.
        /// </summary>
        public void Deserialize(Parser parser) {
            Name = parser.ReadString("name");
            UserId = parser.ReadString("id");
            AvatarLink = parser.ReadString("url");
            AccessToken = parser.ReadString("accessToken");
            FirstName = parser.ReadString("first_name");
            LastName = parser.ReadString("last_name");
            Email = parser.ReadString("email");
            Gender = parser.ReadString("gender");
            Locale = parser.ReadString("locale");
            var typeFullName = parser.ReadString("TypeFullName");
            ProviderType = Type.GetType(typeFullName);
            Logger.WriteDebug(TAG, "Deserialize done " + ToString());
        }
    }
}
