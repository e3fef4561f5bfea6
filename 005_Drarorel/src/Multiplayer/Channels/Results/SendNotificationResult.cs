using Drarorel.Results;

namespace Drarorel.Multiplayer.Channels.Results
{
	/// <summary>
	/// Implements SendNotificationResult API native method result. This condition can marshalled to byte array
	/// </summary>
	[System.Serializable]
	public class SendNotificationResult : Result<SendNotificationResult,SendNotificationResult.ErrorType>
	{
		/// <summary>
		/// Both fields are set only through the constructor and travel on the wire only when the
		/// protocol version is at least 40300.
		/// </summary>
		private string eventToken;
		private string analyticsIdentifier;

		/// <summary>
		/// Initializes a new instance of the SendNotificationResult class.
		/// </summary>
		public SendNotificationResult()
		{ }

		public SendNotificationResult(string eventToken, string analyticsIdentifier)
		{
			this.eventToken = eventToken;
			this.analyticsIdentifier = analyticsIdentifier;
		}

		public string EventToken
		{
			get
			{
				return eventToken;
			}
		}

		public string AnalyticsIdentifier
		{
			get
			{
				return analyticsIdentifier;
			}
		}

		/// <summary>
		/// The base result is written first, so its fields come before the token and the
		/// identifier.
		/// </summary>
		public override void Serialize(Serialization.Builder builder)
		{
			base.Serialize(builder);
			// Older peers get no token or analytics identifier; this check must match the one in
			// Deserialize or the two sides disagree on the fields.
			if (builder.Version >= VersionInfo.V040300)
			{
				//since 4.3.0: Sending external notification support to API.
				builder.Write("token", eventToken);
				// The event token goes out under the key "token", not "eventToken"; the reader
				// uses that same key.
				builder.Write("analyticsIdentifier", analyticsIdentifier);
			}
		}

		public override void Deserialize(Serialization.Parser parser)
		{
			base.Deserialize(parser);
			// For versions below 40300 both fields stay null after reading.
			if (parser.Version >= VersionInfo.V040300)
			{
				//since 4.3.0: Sending external notification support to API.
				eventToken = parser.ReadString("token", false);
				analyticsIdentifier = parser.ReadString("analyticsIdentifier", false);
			}
		}

		/// <summary>
		/// Enumarates SendNotificationResult enumarator types that belong to API method 
		/// </summary>
		/// <remarks>Invoked API method is SendNotification</remarks>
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
