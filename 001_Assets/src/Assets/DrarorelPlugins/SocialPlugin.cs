/*
 * Binds the social plugin base to pool game users and GameFriend entries, and passes the
 * invitation handler through to it. After the base handling of a friend-list change, it schedules
 * Owner.UpdateFriends through the dispatcher's MainThreadExecute, so the model update runs on the
 * main thread.
 */
namespace Assets.DrarorelPlugins
{
	using Assets.DrarorelPlugins.Social;

	using Commands = Drarorel.Multiplayer.Plugins.Social.Commands;
	using CustomLogEventData = Drarorel.CustomLogEventData;
	using Data = Drarorel.Data;
	using Diagnostics = Drarorel.Diagnostics;
	using Friends = Drarorel.Multiplayer.Friends;
	using Net = Drarorel.Net;
	using Runtime = Drarorel.Runtime;
	using Users = Drarorel.Multiplayer.Users;

	using Drarorel.SDK;
	using Drarorel.Context;
	using Drarorel.Multiplayer.Plugins.Social;
    using Drarorel.Multiplayer;
    using Assets.Scripts.Pool.Service.DrarorelPlatform;

	public class SocialPlugin : SocialPluginBase<PoolGameUser, Friends.GameFriend>
	{
		public SocialPlugin(InvitationStatusUpdateDlg invitationReceivedHandler) : base(invitationReceivedHandler)
		{ }

		protected override void OnFriendsModified()
		{
			base.OnFriendsModified();

			((Runtime.ApplicationMain)Drarorel.ApplicationManager.Get<Drarorel.ApplicationFramework>()).Dispatcher.MainThreadExecute(delegate()
			{
                Assets.Scripts.Pool.Pool.Model.Owner.UpdateFriends();
			});
		}
	}
}
