using Drarorel.Results;

namespace Drarorel.Multiplayer.Channels.Results
{
	/// <summary>
	/// Implements SendMessageResult API native method result. This condition can marshalled to byte array
	/// </summary>
	[System.Serializable]
	public class SendMessageResult : Result<SendMessageResult,SendMessageResult.ErrorType>
	{
		/// <summary>
		/// Initializes a new instance of the SendMessageResult class.
		/// </summary>
		public SendMessageResult()
		{}

		/// <summary>
		/// Enumarates SendMessageResult enumarator types that belong to API method 
		/// </summary>
		/// <remarks>Invoked API method is SendMessage</remarks>
		public enum ErrorType : byte
		{
			/// <summary>
			/// Defines there is no error in operation
			/// </summary>
			None = 0,

			/// <summary>
			/// Defines user do not authorized for the operation
			/// </summary>
			PermissionDenied = 1,

			/// <summary>
			/// Defines the message acceptor user is offline
			/// </summary>
			UserIsOffline = 2,

			/// <summary>
			/// Defines the message acceptor user in your ignore list
			/// </summary>
			YourHaveUserInBlocked = 3,

			/// <summary>
			/// Defines your in the acceptor user block list
			/// </summary>
			UserHaveYourInBlocked = 4,

			/// <summary>
			/// Defines invalid message acceptor user id
			/// </summary>
			InvalidUserID = 5,

			/// <summary>
			/// Defines other unpredictable errors
			/// </summary>
			Error = 6,

			/// <summary>
			/// Defines your message out of per second message limitiation
			/// </summary>
			OutOfMessagePerSecond = 7,

			/// <summary>
			/// Defines only text messages can be delivered to an offline user
			/// </summary>
			OnlyTextMessageCanDeliverOffline = 8,

			/// <summary>
			/// Defines the message acceptor user is not found
			/// </summary>
			UserNotFound = 9,

			/// <summary>
			/// Defines invalid message data size
			/// </summary>
			DataSize = 10,
		}
		
	}
}
