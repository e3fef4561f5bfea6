/*
 * Implements both IUserService and IGameUserService by passing a "User."-prefixed remote name, the
 * completion handler and the arguments, in parameter order, to the inherited ServiceBase.Invoke.
 * The getters, Search, SetAccount and SetAvatarWithPicture return Invoke's typed result, while the
 * other setters call Invoke for a NullObject and return void. The class declares no fields, so it
 * keeps no state between calls.
 */
using System;




using Drarorel.Runtime.Services;



namespace Drarorel.Multiplayer.Client

{
	/// <summary>
	/// IGameUserService extends IUserService and adds three members: SetActiveCueID, SetAvatar
	/// taking a PoolAvatar, and SetAvatarWithPicture.
	/// </summary>
	public class UserService : Drarorel.Runtime.Services.ServiceBase, Drarorel.Multiplayer.Users.Services.IUserService, Drarorel.Multiplayer.Users.IGameUserService

	{

		public UserService()

		{

		}



		public Drarorel.Multiplayer.Users.UserBase GetBase(System.Int64 userID, Drarorel.Runtime.Services.CompletionHandler<Drarorel.Multiplayer.Users.UserBase> completionHandler = null) 

		{

			return base.Invoke<Drarorel.Multiplayer.Users.UserBase>("User.GetBase", completionHandler, new object[] { userID });

		}



		public Drarorel.Multiplayer.Users.UserPrivateProfile GetProfilePrivate(Drarorel.Collections.CustomTable includes, Drarorel.Runtime.Services.CompletionHandler<Drarorel.Multiplayer.Users.UserPrivateProfile> completionHandler = null) 

		{

			return base.Invoke<Drarorel.Multiplayer.Users.UserPrivateProfile>("User.GetProfilePrivate", completionHandler, new object[] { includes });

		}



		public Drarorel.Multiplayer.Users.User GetUser(System.Int64 userID, Drarorel.Runtime.Services.CompletionHandler<Drarorel.Multiplayer.Users.User> completionHandler = null) 

		{

			return base.Invoke<Drarorel.Multiplayer.Users.User>("User.GetUser", completionHandler, new object[] { userID });

		}



		public Drarorel.Results.PagedCollection<Drarorel.Multiplayer.Users.UserBase> Search(Drarorel.Multiplayer.Users.SearchFilterContext filter, System.Int32 pageIndex, System.Int32 pageSize, Drarorel.Runtime.Services.CompletionHandler<Drarorel.Results.PagedCollection<Drarorel.Multiplayer.Users.UserBase>> completionHandler = null) 

		{

			// Arguments go as filter, page index, page size, and the PagedCollection result holds
			// UserBase, the same type GetBase returns.
			return base.Invoke<Drarorel.Results.PagedCollection<Drarorel.Multiplayer.Users.UserBase>>("User.Search", completionHandler, new object[] { filter, pageIndex, pageSize });

		}



		/// <summary>
		/// Shares the "User.SetAvatar" name with the PoolAvatar overload below but sends two
		/// arguments, a string and a props table, instead of one.
		/// </summary>
		public void SetAvatar(System.String avatar, Drarorel.Collections.CustomTable props, Drarorel.Runtime.Services.CompletionHandler<Drarorel.NullObject> completionHandler = null) 

		{

			base.Invoke<Drarorel.NullObject>("User.SetAvatar", completionHandler, new object[] { avatar, props });

		}



		public void SetHomeLocation(Drarorel.Multiplayer.Locations.HomeLocation homeLocation, Drarorel.Runtime.Services.CompletionHandler<Drarorel.NullObject> completionHandler = null) 

		{

			base.Invoke<Drarorel.NullObject>("User.SetHomeLocation", completionHandler, new object[] { homeLocation });

		}



		public void SetProfile(Drarorel.Multiplayer.Users.UserProfile value, Drarorel.Runtime.Services.CompletionHandler<Drarorel.NullObject> completionHandler = null) 

		{

			base.Invoke<Drarorel.NullObject>("User.SetProfile", completionHandler, new object[] { value });

		}



		/// <summary>
		/// Sends the same UserPrivateProfile type that GetProfilePrivate returns, as the only
		/// argument.
		/// </summary>
		public void SetProfilePrivate(Drarorel.Multiplayer.Users.UserPrivateProfile value, Drarorel.Runtime.Services.CompletionHandler<Drarorel.NullObject> completionHandler = null) 

		{

			base.Invoke<Drarorel.NullObject>("User.SetProfilePrivate", completionHandler, new object[] { value });

		}



		/// <summary>
		/// Arguments go in this order: old identifier, new identifier, flags.
		/// </summary>
		public Drarorel.Multiplayer.Channels.Results.ConnectState SetAccount(Drarorel.Multiplayer.Users.NetworkIdentifier nid, Drarorel.Multiplayer.Users.NetworkIdentifier newNid, Drarorel.Multiplayer.Channels.ConnectSettingsFlags flags, Drarorel.Runtime.Services.CompletionHandler<Drarorel.Multiplayer.Channels.Results.ConnectState> completionHandler = null) 

		{

			// Invoke's ConnectState result is returned, unlike the setters above, which discard
			// theirs.
			return base.Invoke<Drarorel.Multiplayer.Channels.Results.ConnectState>("User.SetAccount", completionHandler, new object[] { nid, newNid, flags });

		}



		public void SetProperties(Drarorel.Collections.CustomTable props, Drarorel.Runtime.Services.CompletionHandler<Drarorel.NullObject> completionHandler = null) 

		{

			base.Invoke<Drarorel.NullObject>("User.SetProperties", completionHandler, new object[] { props });

		}



		/// <summary>
		/// Takes a 64-bit id with the same type and naming as the cue ids of CombineCues in
		/// GameProductService.
		/// </summary>
		public void SetActiveCueID(System.Int64 cueUPID, Drarorel.Runtime.Services.CompletionHandler<Drarorel.NullObject> completionHandler = null) 

		{

			base.Invoke<Drarorel.NullObject>("User.SetActiveCueID", completionHandler, new object[] { cueUPID });

		}



		/// <summary>
		/// Uses the same remote name as the string overload above, with a single PoolAvatar
		/// argument, so only the count and types of the arguments tell the two calls apart.
		/// </summary>
		public void SetAvatar(Drarorel.Multiplayer.Users.PoolAvatar avatar, Drarorel.Runtime.Services.CompletionHandler<Drarorel.NullObject> completionHandler = null) 

		{

			base.Invoke<Drarorel.NullObject>("User.SetAvatar", completionHandler, new object[] { avatar });

		}



		/// <summary>
		/// avatarKey goes second, after the avatar, and the StringResult from Invoke is returned.
		/// </summary>
		public Drarorel.Results.StringResult SetAvatarWithPicture(Drarorel.Multiplayer.Users.PoolAvatar avatar, System.String avatarKey, Drarorel.Runtime.Services.CompletionHandler<Drarorel.Results.StringResult> completionHandler = null) 

		{

			return base.Invoke<Drarorel.Results.StringResult>("User.SetAvatarWithPicture", completionHandler, new object[] { avatar, avatarKey });

		}



	}

}
