/*
 * Defines the base class that plugins derive from, implementing IPlugin and
 * IPluginRoutedEventConsumer. A subclass must supply Name, Version, OnRegister and OnPrepare.
 * Every other hook is an empty virtual, so a subclass overrides only the events and lifecycle
 * changes it cares about and silently ignores the rest. The class keeps no state, and its timer
 * settings are fixed.
 */
using System;
using Drarorel.Net;
using Drarorel.Plugins;
using Drarorel.Multiplayer.Channels.Events;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Games.Events;
using Drarorel.Multiplayer.Languages.Events;
using Drarorel.Multiplayer.Payments;
using Drarorel.Multiplayer.Payments.Events;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Products.Events;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Users.Events;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Context;
using Drarorel.Data;

namespace Drarorel.Multiplayer.Plugins
{
    public abstract class Plugin : IPlugin, IPluginRoutedEventConsumer
    {
        /// <summary>
        /// These two members are not virtual, so no subclass can change them: every plugin reports
        /// the timer as enabled with a 1000 millisecond interval.
        /// </summary>
        public bool TimerEnabled { get { return true; } }
        public int TimerIntervalMilis { get { return 1000; } }

        #region Internals

        /// <summary>
        /// Each handler in this region is an empty virtual that takes a timestamp and the data of
        /// one event type. Overriding a handler is how a subclass reacts to that event; leaving it
        /// alone ignores the event.
        /// </summary>
        public virtual void ChatMessagesInternal(DateTime dt, ChatMessagesEventData eventData)
        {
        }

        public virtual void CustomInternal(DateTime dt, CustomEventData eventData)
        {
        }

        public virtual void FriendsChangedInternal(DateTime dt, FriendsChangedEventData eventData)
        {
        }

        public virtual void MessageInternal(DateTime dt, MessageEventData eventData)
        {
        }

        public virtual void NotificationMessageInternal(DateTime dt, NotificationEventData eventData)
        {
        }

        public virtual void ApplicationModifiedInternal(DateTime dt, ApplicationModifiedEventData eventData)
        {
        }

        public virtual void GameModifiedInternal(DateTime dt, GameModifiedEventData eventData)
        {
        }

        public virtual void GameStringsModifiedInternal(DateTime dt, StringsModifiedEventData eventData)
        {
        }

        public virtual void UserStateChangeInternal(DateTime dt, UserStateChangeEventData eventData)
        {
        }

        /// <summary>
        /// The event data is closed over UserProduct, so an override must use exactly that generic
        /// argument.
        /// </summary>
        public virtual void UserProductsInternal(DateTime dt, UserProductsEventData<UserProduct> eventData)
        {
        }

        public virtual void DataInternal(DateTime dt, EventData eventData)
        {
        }

        public virtual void UserChangesInternal(DateTime dt, UserChangesEventData eventData)
        {
        }

        public virtual void PaymentInternal(DateTime dt, PaymentEventData eventData)
        {
        }

        #endregion Internals

        #region Plugin Implementation

        /// <summary>
        /// Name, Version, OnRegister and OnPrepare are the only abstract members, so a concrete
        /// plugin must implement these four.
        /// </summary>
        public abstract string Name { get; }
        public abstract int Version { get; }

        public abstract void OnRegister();

        public abstract void OnPrepare(ApplicationContext context);

        public virtual void OnUserConnected(ConnectionStatus connectionStatus, ServiceError error, ConnectState state,
                                            string sessionID, NetworkIdentifier nid, ConnectionSetup connectionSetup)
        { }

        public virtual void OnApplicationStart()
        { }

        public virtual void OnApplicationStop()
        { }

        public virtual void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
        { }

        public virtual void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus)
        { }

        public virtual void OnTimer()
        { }
        #endregion
    }
}
