/*
 * Calls a plugin receives for routed server events. There are thirteen event handlers, each taking
 * the event time and its typed event data, and one more for the outcome of a user connection. The
 * same pairs of time and event data appear on the routed provider interfaces, for example
 * ApplicationModifiedEventData on IApplicationChangeEventRoutedProvider. Handlers that need the
 * concrete user model live in IPluginRoutedEventConsumerTUser.
 */
namespace Drarorel.Multiplayer.Plugins {
	using System;
	using Drarorel.Collections;
	using Drarorel.Data;
	using Drarorel.Multiplayer.Channels.Events;
	using Drarorel.Multiplayer.Channels.Results;
	using Drarorel.Multiplayer.Games.Events;
	using Drarorel.Multiplayer.Languages.Events;
	using Drarorel.Multiplayer.Payments.Events;
	using Drarorel.Multiplayer.Products.Events;
	using Drarorel.Multiplayer.Users;
	using Drarorel.Multiplayer.Users.Events;
	using Drarorel.Net;
	using Drarorel.Runtime.Services;
	
	public interface IPluginRoutedEventConsumer	{
		void ChatMessagesInternal (DateTime dt, ChatMessagesEventData eventData);
		void CustomInternal (DateTime dt, CustomEventData eventData);
		void FriendsChangedInternal (DateTime dt, FriendsChangedEventData eventData);
		void MessageInternal (DateTime dt, MessageEventData eventData);
		void NotificationMessageInternal (DateTime dt, NotificationEventData eventData);
		void ApplicationModifiedInternal (DateTime dt, ApplicationModifiedEventData eventData);
		void GameModifiedInternal (DateTime dt, GameModifiedEventData eventData);
		void GameStringsModifiedInternal (DateTime dt, StringsModifiedEventData eventData);
		void UserStateChangeInternal (DateTime dt, UserStateChangeEventData eventData);
		void UserProductsInternal (DateTime dt, UserProductsEventData<UserProduct> eventData);
		/// <summary>
		/// Typed with the base EventData rather than one specific event class.
		/// </summary>
		void DataInternal (DateTime dt, EventData eventData);
		void UserChangesInternal (DateTime dt, UserChangesEventData eventData);
		void PaymentInternal (DateTime dt, PaymentEventData eventData);
		
		/// <summary>
		/// Unlike the handlers above, it takes no event time: it gets the connection status, any
		/// service error, the connect state, the session ID, the network identity and the setup
		/// used.
		/// </summary>
		void OnUserConnected(ConnectionStatus connectionStatus, ServiceError error, ConnectState state, string sessionID, NetworkIdentifier nid, ConnectionSetup connectionSetup);
	}
}
