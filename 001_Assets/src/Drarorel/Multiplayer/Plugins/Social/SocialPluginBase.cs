/*
 * Social plugin that keeps the platform friend list, routes invitation messages, and exposes
 * friend and invite operations. Connection callbacks and friend-change events mark the platform
 * friends dirty and call SynchronizeFriends, which requests the list from the Friends service.
 * OnGetFriends then updates the collection and notifies subclasses through OnFriendsModified; this
 * call is guarded so that a subclass exception is only logged. User state changes update the
 * collection and notify only when UpdateState reports a change. Incoming request and notification
 * messages are dispatched by numeric identifier to the Inviter, and non-null new-invite results go
 * to the constructor's handler.
 */
namespace Drarorel.Multiplayer.Plugins.Social
{
	using System;
	using System.Collections.Generic;

	using Diagnostics;
	using Net;
	using Drarorel.Net;
	using Collections;
	using Drarorel.Runtime.Services;
	using Drarorel.Net.Services;
	
	using Friends.Services;
	using Friends;
	using Users;
	using Users.Events;
	using Net.Services;
	using Utilities;
	using Users.Services;
	using Data;
	using Multiplayer;

	using Drarorel.Multiplayer.Client;
	using Drarorel.Runtime;
	using Drarorel.Context;
	using Drarorel.Multiplayer.Plugins;
	using Drarorel.Plugins;
	using Drarorel.Multiplayer.Users.Services;
	using Drarorel.Multiplayer.Users.Events;
	using Drarorel.Multiplayer.Friends.Services;
	using Drarorel.Multiplayer.Friends;
	using Drarorel.Multiplayer.Users;
	using Drarorel.Multiplayer.Channels.Results;
	using Drarorel.Serialization;

	using Drarorel.SDK;
	using Drarorel.SDK.Providers;
	using Drarorel.Multiplayer.Providers;

	using Assets.DrarorelPlugins;
	using Assets.DrarorelPlugins.Social;
	using Assets.Scripts.Pool.Service.DrarorelPlatform;

	public partial class SocialPluginBase<TUser,TUserFriend> : Plugin, IPluginRoutedEventConsumerTUser<TUser>, ISocialPlugin<TUserFriend>
		where TUser : UserModel, new()
		where TUserFriend : UserFriend, new()
	{
		public const string PLUGIN_SOCIAL = "plugins.social";	

		private const int VERSION = 123;

		private FriendsCollection<TUserFriend> platformFriends;
		private InvitationStatusUpdateDlg invitationReceivedHandler;


		public SocialPluginBase(InvitationStatusUpdateDlg invitationReceivedHandler)
		{
			this.invitationReceivedHandler = invitationReceivedHandler;
			platformFriends = new FriendsCollection<TUserFriend>();
		}

		#region Plugin Impl

		public override string Name { get { return PLUGIN_SOCIAL; } }
		public override int Version { get { return VERSION; } }

		#region Sorting
		private class Plt2LobbyV1Comparer<TUserFriend1> : IComparer<TUserFriend1> where TUserFriend1 : UserFriend, new()
		{
			#region IComparer Members

			/// <summary>
			/// Equal statuses compare as 0. An x of Disconnected compares after y, and an x of
			/// Joined before y. An x of Invited comes before y unless y is Joined. Any other status
			/// on x compares after y. For example, x Invited against y Disconnected gives -1.
			/// </summary>
			public int Compare(TUserFriend1 x, TUserFriend1 y)
			{
				if (x.StateStatus == y.StateStatus)
				{
					return(0);
				}

				switch (x.StateStatus)
				{
					case UserStatus.Disconnected:return(1);
					case UserStatus.Joined:return(-1);
					case UserStatus.Invited:
					{
						return(y.StateStatus == UserStatus.Joined ? 1 : -1);
					}
				}

				return(1);
			}

			#endregion
		}

		private class DefaultFriendComparer<TUserFriend1> : IComparer<TUserFriend1> where TUserFriend1 : UserFriend, new()
		{
			#region IComparer Members

			/// <summary>
			/// Applies the same rules as Plt2LobbyV1Comparer, case by case.
			/// </summary>
			public int Compare(TUserFriend1 x, TUserFriend1 y)
			{
				if (x.StateStatus == y.StateStatus)
				{
					return(0);
				}

				switch (x.StateStatus)
				{
				case UserStatus.Disconnected:return(1);
				case UserStatus.Joined:return(-1);
				case UserStatus.Invited:
					{
						return(y.StateStatus == UserStatus.Joined ? 1 : -1);
					}
				}

				return(1);
			}

			#endregion
		}

		#endregion

		private void OnGetFriends(CompletionArgs<Collection<TUserFriend>> args)
		{
			platformFriends.Update(args, UpdateAction.Set);

			// Logs "null" when the result is null or empty.
			Logger.WriteDebug("SocialPlugin.OnGetFriends", "Friends synchronized. Count: " + (!args.Result.IsNullOrEmpty() ? args.Result.Count.ToString() : "null"));

			// Subscribers are notified after every service response, even if the list did not
			// change.
			NotifyFriendsModified();
		}

		public override void FriendsChangedInternal(DateTime dt, FriendsChangedEventData eventData)
		{
			// Marking the platform list dirty is what makes SynchronizeFriends fetch it again; the
			// event data itself is not read.
			platformFriends.SetPlatformFriendsDirty();

			SynchronizeFriends();
		}

		//User state change
		public override void UserStateChangeInternal(DateTime dt, UserStateChangeEventData eventData)
		{
			// Base handling always runs first; subscribers hear of the change only when
			// UpdateState returns true.
			base.UserStateChangeInternal(dt, eventData);

			if(platformFriends.UpdateState(eventData))
			{
				NotifyFriendsModified();
			}
		}

		public override void MessageInternal(DateTime dt, MessageEventData eventData)
		{
			Logger.WriteDebug("SocialPlugin.MessageInternal", "Received eventData: " + eventData);

			// Only request messages are handled. Identifier 452 carries an invite response,
			// deserialized from the JSON text in Data.
			if (eventData.Type != MessageType.Request) return;

			switch (eventData.Identifier)
			{
				//Invite accepted/declined
				case 452:
				{
					var command = Serializer.From<Commands.InviteResponseCommand>(ContentFormat.Json, eventData.Data.ToString());

					Inviter.HandleInviteResponseCommand(dt, eventData, command);
				}
				break;
			}
		}

		public override void NotificationMessageInternal(DateTime dt, NotificationEventData eventData)
		{
			Logger.WriteDebug("SocialPlugin.NotificationMessageInternal", "Received eventData: " + eventData);

			// Only notifications are handled: identifier 450 is a new invite and 451 a
			// cancellation.
			if (eventData.Type != MessageType.Notification) return;

			PlatformFriendInviteArgs inviteArgs;

			switch (eventData.Identifier)
			{
				//Invite
				case 450:
				{
					var command = Serializer.From<Commands.InviteCommand>(ContentFormat.Json, eventData.Data.ToString());
					inviteArgs = Inviter.HandleInviteCommand(dt, eventData, command);

					// A null result from HandleInviteCommand means no handler is called.
					if (inviteArgs != null)
					{
						// New invites go to the constructor's handler; for cancellations below,
						// the handler stored in the returned args is used instead.
						invitationReceivedHandler(inviteArgs);
					}
				}
				break;

				//Invite Cancel
				case 451:
				{
					var command = Serializer.From<Commands.InviteCancelCommand>(ContentFormat.Json, eventData.Data.ToString());
					inviteArgs = Inviter.HandleInviteCancelCommand(dt, eventData, command);
					// A null args or a null Handler skips the call.
					if (inviteArgs != null && inviteArgs.Handler != null)
					{
						inviteArgs.Handler(inviteArgs);
					}
				}
				break;
			}
		}

		protected virtual void OnFriendsModified()
		{

		}

		public void UserChangeInternal(DateTime dt, UserChangeEventData<TUser> eventData)
		{          
			//Nothing to be done here
			//We just need to received the events
		}

		public void UserConnectedInternal(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, ConnectionSetup connectionSetup, bool newSession)
		{
		    Logger.WriteDebug("SocialPlugin.UserConnectedInternal", "User connected..loading friends");
             
            // Friends are marked dirty on every connect callback, but are fetched only when the
            // connect had no error and the game context has a session id.
            platformFriends.SetPlatformFriendsDirty();

			if (args != null && !args.HasError)
			{
				if(!ContextContainer.GameContext.SessionID.IsNullOrEmpty())
				{
					SynchronizeFriends();
				}
			}
		}

        public override void OnUserConnected(ConnectionStatus connectionStatus, ServiceError error, ConnectState state, string sessionID, NetworkIdentifier nid, ConnectionSetup connectionSetup)
        {
			Logger.WriteDebug("SocialPlugin.UserConnectedInternal", "User connected..loading friends");
             
            platformFriends.SetPlatformFriendsDirty();

            // A null error plus either no connect state or a Connected state counts as success; a
            // fetch also needs a non-empty sessionID.
            if (error.IsNull() == true && ((state.IsNull()) || (state.Status == ConnectStatusType.Connected)))
			{
				if(!sessionID.IsNullOrEmpty())
				{
					SynchronizeFriends();
				}
			}
        }


		#endregion

		#region ISocialPlugin Impl

		/// <summary>
		/// A sorted copy of the platform friends; "plt2.lobby.v1" picks the lobby order, any other
		/// name the default order.
		/// </summary>
		public List<TUserFriend> GetFriends(string sortOrder)
		{
			// Copies Friends into a new list, so sorting never reorders the stored collection.
			List<TUserFriend> result = new List<TUserFriend>(platformFriends.Friends);
			// Both comparer classes apply identical rules, so either sort order yields the same
			// ordering.
			IComparer<TUserFriend> comparer = sortOrder == "plt2.lobby.v1"
				? (IComparer<TUserFriend>)new Plt2LobbyV1Comparer<TUserFriend>()
				: new DefaultFriendComparer<TUserFriend>();
			// List.Sort is unstable, so friends with equal status may come back in any relative
			// order.
			result.Sort(comparer);
			return result;
		}

		public void InsertFriend(long userID)
		{
		}

		public void RemoveFriend(long userID)
		{
		}

		/// <summary>
		/// Invite friend to game
		/// </summary>
		public string InviteFriend(long userID, CustomTable invitationData, InvitationStatusUpdateDlg handler)
		{
			// A null handler is logged and returns null without contacting the Inviter.
			if(handler.IsNull()) 
			{
				Logger.WriteError("SocialPlugin.InviteFriend", "Handler cannot be null!");
				return null;
			}

			// The local user's index from the game context is passed as the inviting user.
			PlatformFriendInviteArgs args = Inviter.Perform(ContextContainer.GameContext.UserIndex, userID, invitationData, handler);

			return args.InvitationToken;
		}

		/// <summary>
		/// Cancel invite to friend
		/// </summary>
		public bool CancelFriendInvite(string invitationToken)
		{
			return Inviter.Cancel(invitationToken);
		}

		/// <summary>
		/// Respond to friend invitation
		/// </summary>
		public void RespondFriendInvite(string invitationToken, CustomTable invitationResponseData, Commands.InviteResponseCommand.InviteResponseType responseType)
		{
			Inviter.Respond(invitationToken, invitationResponseData, responseType);
		}

		/// <summary>
		/// Reset invitations
		/// </summary>
		public void ResetInvitation()
		{
			Inviter.Clear();
		}

		#endregion

		#region Extension interface Impl

		public void OnExternalFriendInvited(NetworkType network, string networkID, DateTime inviteTime, string userName, string userSurname, string userAvatarUrl )
		{
			// External friends without a network id are ignored.
			if(networkID.IsNullOrEmpty()) return;

			// Nick is the first name, a space, then the surname, so "Sam" and "Lee" give "Sam
			// Lee".
			this.platformFriends.AddExternal(new TUserFriend()
			{
				Network = network,
				NetworkID = networkID,
				Name = userName,
				Surname = userSurname,
				Nick = userName + ' ' + userSurname,
				Avatar = userAvatarUrl,
			});
		}

		#endregion	

		#region IPluginRoutedEventConsumer Impl

		public override void OnRegister()
		{
		}

		public override void OnPrepare(ApplicationContext context)
		{
			// Registers the Friends service under the name "Friends". The selector picks the
			// current server from the communicator settings, and instances come from a factory
			// that creates FriendsService.
			context.RegisterService<IFriendsService>("Friends")
				.Selector(service => ContextContainer.CommunicatorSettings.CurrentServer)
				.InstanceOf(() => new FriendsService());
		}

		#endregion

		#region Private methods

		private void SynchronizeFriends()
		{
			Logger.WriteDebug("SocialPlugin.SynchronizeFriends", "Synchronize platform: " + ((platformFriends.Status & FriendsCollectionStatus.PlatformDirty) == FriendsCollectionStatus.PlatformDirty));

			// Only the PlatformDirty flag leads to a service fetch, and the reply is delivered to
			// OnGetFriends.
			if((platformFriends.Status & FriendsCollectionStatus.PlatformDirty) == FriendsCollectionStatus.PlatformDirty)
			{
				// The service handle is disposed as soon as GetFriends returns.
				using(var service = ServiceProvider.Get<IFriendsService>())
				{
					service.GetFriends<TUserFriend>(this.OnGetFriends);
				}
			}

			if((platformFriends.Status & FriendsCollectionStatus.ExternalDirty) == FriendsCollectionStatus.ExternalDirty)
			{
				SynchronizeExternalFriends();
			}
		}


		private void SynchronizeExternalFriends()
		{
		}

		private void NotifyFriendsModified()
		{
			// Wraps the virtual hook so an exception thrown by a subclass is logged instead of
			// propagating to the event that triggered the notification.
			try
			{
				this.OnFriendsModified();
			}
			catch(Exception ex)
			{
				Logger.WriteError(ex, "SocialPlugin.OnFriendsModified", "Error in OnFriendsModified method!");
			}
		}

		#endregion
	}
}
