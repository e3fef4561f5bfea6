/*
 * Wraps user operations as calls to the inherited Invoke. Each method puts its arguments into an
 * object array in parameter order, then passes that array, a "User."-prefixed operation name and
 * the optional completion handler to Invoke. GetBase, GetProfilePrivate, GetUser and SetAccount
 * return what Invoke yields for their result type. The other setters ask for NullObject and return
 * nothing. The class holds no state of its own.
 */
using System;
using Drarorel.Multiplayer.Channels;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Locations;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Users.Services;
using Drarorel.Net.Services;
using Drarorel.Runtime.Services;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.Net.Services
{
    public class UserService : Drarorel.Runtime.Services.ServiceBase, Drarorel.Multiplayer.Users.Services.IUserService
    {
        /// <summary>
        /// The same pattern holds in every method below. The operation name string and the order of
        /// the array elements are what Invoke receives, so changing either one changes the call
        /// while the C# signature stays the same.
        /// </summary>
        public Drarorel.Multiplayer.Users.UserBase GetBase(System.Int64 userID, Drarorel.Runtime.Services.CompletionHandler<Drarorel.Multiplayer.Users.UserBase> completionHandler = null)
        {
            return this.Invoke<Drarorel.Multiplayer.Users.UserBase>("User.GetBase", completionHandler, new System.Object[] { userID });
        }

        public Drarorel.Multiplayer.Users.UserPrivateProfile GetProfilePrivate(Drarorel.Collections.CustomTable includes, Drarorel.Runtime.Services.CompletionHandler<Drarorel.Multiplayer.Users.UserPrivateProfile> completionHandler = null)
        {
            return this.Invoke<Drarorel.Multiplayer.Users.UserPrivateProfile>("User.GetProfilePrivate", completionHandler, new System.Object[] { includes });
        }

        public Drarorel.Multiplayer.Users.User GetUser(System.Int64 userID, Drarorel.Runtime.Services.CompletionHandler<Drarorel.Multiplayer.Users.User> completionHandler = null)
        {
            return this.Invoke<Drarorel.Multiplayer.Users.User>("User.GetUser", completionHandler, new System.Object[] { userID });
        }

        public void SetAvatar(System.String avatar, Drarorel.Collections.CustomTable props, Drarorel.Runtime.Services.CompletionHandler<NullObject> completionHandler = null)
        {
            // Invoke's result is discarded here, so completionHandler is the way to receive it.
            this.Invoke<NullObject>("User.SetAvatar", completionHandler, new System.Object[] { avatar, props });
        }

        public void SetHomeLocation(Drarorel.Multiplayer.Locations.HomeLocation homeLocation, Drarorel.Runtime.Services.CompletionHandler<NullObject> completionHandler = null)
        {
            this.Invoke<NullObject>("User.SetHomeLocation", completionHandler, new System.Object[] { homeLocation });
        }

        public void SetProfile(Drarorel.Multiplayer.Users.UserProfile value, Drarorel.Runtime.Services.CompletionHandler<NullObject> completionHandler = null)
        {
            this.Invoke<NullObject>("User.SetProfile", completionHandler, new System.Object[] { value });
        }

        public void SetProfilePrivate(Drarorel.Multiplayer.Users.UserPrivateProfile value, Drarorel.Runtime.Services.CompletionHandler<NullObject> completionHandler = null)
        {
            this.Invoke<NullObject>("User.SetProfilePrivate", completionHandler, new System.Object[] { value });
        }

        public ConnectState SetAccount(NetworkIdentifier nid, NetworkIdentifier newNid, ConnectSettingsFlags flags, CompletionHandler<ConnectState> completionHandler = null)
        {
            // The current identifier goes before the new one in the argument array, followed by
            // flags.
            return this.Invoke<ConnectState>("User.SetAccount",completionHandler, new object[]{ nid, newNid, flags});
        }

        public void SetProperties(Drarorel.Collections.CustomTable props, Drarorel.Runtime.Services.CompletionHandler<NullObject> completionHandler = null)
        {
            this.Invoke<NullObject>("User.SetProperties", completionHandler, new System.Object[] { props });
        }
    }
}
