/*
 * Holds one notification's text fields, type, token, action ID and payload, and writes or reads
 * them by name through the Serializable Builder and Parser. The payload is not read directly.
 * Deserialize asks NotificationProvider, and through it the registered INotificationLocator, to
 * parse the payload according to the message's action ID.
 */
using System;

using Drarorel.Serialization;

namespace Drarorel.Runtime.Notifications.Messages
{
	public class NotificationMessage : Serializable
	{
		protected string ticker;
		
		protected string header;
		
		protected string title;
		
		protected string message;
		private NotificationMessageType type;
		private string token;
		private int actionID;
		/// <summary>
		/// Internal so NotificationContext can cast it to the payload type registered for the
		/// action ID.
		/// </summary>
		internal object payload;
		
		public NotificationMessage()
		{
			
		}
		
		public NotificationMessage(string ticker, string header, string title, string message, NotificationMessageType type, string token, int actionID, object payload)
		{
		    this.ticker = ticker;
		    this.header = header;
		    this.title = title;
		    this.message = message;
		    this.type = type;
		    this.token = token;
		    this.actionID = actionID;
		    this.payload = payload;
       }
		
		public string Ticker
		{
			get { return this.ticker; }
		}
		
		public string Header
		{
			get { return this.header; }
		}
		
		public string Title
		{
			get { return this.title; }
		}
		
		public string Message
		{
			get { return this.message; }
		}
		
		public NotificationMessageType Type
		{
			get { return this.type; }
		}
		
		public string Token
		{
			get { return this.token; }
		}
		
		public int ActionID
		{
			get { return this.actionID; }
		}
		
		public override void Serialize(Builder builder)
		{
		    builder.Write("ticker", this.ticker);
			builder.Write("header", this.header);
			builder.Write("title", this.title);
			builder.Write("message", this.message);
			builder.Write("type", this.type);
			builder.Write("token", this.token);
			builder.Write("actionID", this.actionID);
			builder.Write("payload", this.payload);
		}
		
		public override void Deserialize(Parser parser)
		{
			// Order matters: actionID must be read before payload, because the locator chooses the
			// payload parser by ActionID.
			this.ticker = parser.ReadString("ticker", false);
			this.header = parser.ReadString("header", false);
			this.title = parser.ReadString("title", false);
			this.message = parser.ReadString("message", false);
			this.type = (NotificationMessageType)parser.ReadEnum(typeof(NotificationMessageType), "type");
			this.token = parser.ReadString("token", false);
			this.actionID = parser.ReadInt32("actionID");
			this.payload = NotificationProvider.ParsePayload(this, parser);
		}
	}
}
