using Drarorel.Serialization;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.Channels
{
	/// <summary>
	/// Carries the notification action to send and the values used to fill the tokens in its
	/// message.
	/// </summary>
	public class SendNotificationState : Serializable
	{
		private int notificationActionID;
		/// <summary>
		/// Null when built with the single-argument constructor; it is still written in that case.
		/// </summary>
		private Collection<string> notificationMessageReplacements;

		public SendNotificationState()
		{ }

		public SendNotificationState(
			int notificationActionID)
		{
			this.notificationActionID = notificationActionID;
		}

		/// <summary>
		/// The collection is stored as given and not copied, so changing it later also changes this
		/// state.
		/// </summary>
		public SendNotificationState(
			int notificationActionID,
			Collection<string> notificationMessageReplacements)
		{
            this.notificationActionID = notificationActionID;
            this.notificationMessageReplacements = notificationMessageReplacements;
		}

		/// <summary>
		/// Gets or sets (since 4.3.0) notification action id from game notifications actions
		/// </summary>
		public int NotificationActionID
		{
			get { return notificationActionID; }
			set { notificationActionID = value; }
		}
		/// <summary>
		/// Gets (since 4.3.0) replacement values to be used when replacing the tokens in a string
		/// with the actual values.
		/// </summary>
		public Collection<string> NotificationMessageReplacements
		{
			get { return notificationMessageReplacements; }
		}

		/// <summary>
		/// Writes the state into given builder
		/// </summary>
		public override void Serialize(Builder builder)
		{
			builder.Write("notificationActionID", notificationActionID);
			// Written with the general Write overload but read with ReadCollectionString; both use
			// the key "notificationMessageReplacements".
			builder.Write("notificationMessageReplacements", notificationMessageReplacements);
		}

		/// <summary>
		/// Reads the state from given parser
		/// </summary>
		public override void Deserialize(Parser parser)
		{
			notificationActionID = parser.ReadInt32("notificationActionID");
			notificationMessageReplacements = parser.ReadCollectionString("notificationMessageReplacements");
		}
	}
}
