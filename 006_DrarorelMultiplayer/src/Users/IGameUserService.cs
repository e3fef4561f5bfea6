using System;

using Drarorel.Multiplayer.Users.Services;

using Drarorel.Runtime.Services;



namespace Drarorel.Multiplayer.Users

{

	/// <summary>
	/// Adds cue selection and PoolAvatar setting to IUserService.
	/// </summary>
	public interface IGameUserService : IUserService

	{

		void SetActiveCueID(System.Int64 cueUPID, CompletionHandler<Drarorel.NullObject> completionHandler = null);

		void SetAvatar(PoolAvatar avatar, CompletionHandler<Drarorel.NullObject> completionHandler = null);
		/// <summary>
		/// Sets the avatar and has the server render its picture; the result is the picture URL.
		/// </summary>
		Drarorel.Results.StringResult SetAvatarWithPicture(PoolAvatar avatar, string avatarKey, CompletionHandler<Drarorel.Results.StringResult> completionHandler = null);

	}

}
