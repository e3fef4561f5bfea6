/*
 * Routes server events to application code: the network side calls an internal *Internal method
 * per event type, which usually passes the event to PluginsContainer on the calling thread and
 * then queues the matching protected virtual On* hook onto the main thread through the
 * ApplicationMain dispatcher. Application and game changes also go to ProviderManager, and string
 * and bonus events update a handler or manager taken from InstanceProvider. The hooks have empty
 * bodies, so a subclass overrides only the events it needs. The timestamp dt reaches plugins and
 * providers but never a hook. Exceptions raised inside each try block are logged and not rethrown.
 */
using System;
using System.Collections.Concurrent;
using Drarorel.Collections;
using Drarorel.Core;
using Drarorel.Data.Bonus;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Bonus.Events;
using Drarorel.Multiplayer.Channels.Events;
using Drarorel.Multiplayer.Games.Events;
using Drarorel.Multiplayer.Languages.Events;
using Drarorel.Multiplayer.Payments.Events;
using Drarorel.Multiplayer.Plugins;
using Drarorel.Multiplayer.Products.Events;
using Drarorel.Multiplayer.Providers;
using Drarorel.Multiplayer.Users.Events;
using Drarorel.Runtime.StateHandling;
using Drarorel.Principal;
using Drarorel.Runtime;
using Drarorel.Context;
using Drarorel.Multiplayer.Rooms.Runtime;

namespace Drarorel.Runtime.Events
{
    /// <summary>
    /// <para>An event consumer connected to the notifying server.</para>
    /// <para>Implements event processing. The TUser type allows you to specify your own user data model.</para>
    /// </summary>
    public class EventConsumer<TUser> : EventConsumerBase
        where TUser: Drarorel.Multiplayer.Users.UserModel, new()
    {
        /// <summary>
        /// Constructor EventConsumer.
        /// </summary>
        public EventConsumer()
        {}

        /// <summary>
        /// Plugins get the chat messages before the hook is queued; this is the only method that
        /// also passes a failure to HandleError.
        /// </summary>
        internal void ChatMessagesInternal(DateTime dt, ChatMessagesEventData eventData)
        {
            // This call sits outside the try block, so an exception from a plugin propagates to
            // the caller and OnChatMessages is never queued.
            PluginsContainer.ChatMessagesInternal(dt, eventData);

            // The cast assumes the registered ApplicationFrameworkCore is an ApplicationMain; an
            // InvalidCastException or a failed lookup is caught below. The lambda captures
            // eventData, so the hook later receives this same object on the main thread.
            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                  () => OnChatMessages(eventData)
                );
            }
            catch (Exception ex)
            {
                // The method name "ChatMessages" and the event are passed along, but HandleError
                // has an empty body, so the logging on the next line is what records the failure.
                HandleError(ex, "ChatMessages", eventData);
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Same order as the chat path: plugins first, then OnCustom on the main thread, with
        /// errors only logged.
        /// </summary>
        internal void CustomInternal(DateTime dt, CustomEventData eventData)
        {
            PluginsContainer.CustomInternal(dt, eventData);

            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                  () => OnCustom(eventData)
                );
            }
            catch (Exception ex)
            {
                // A failure here means OnCustom was not queued, while plugins have already seen
                // the event.
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Friend list changes go to plugins first, then to OnFriendsChanged on the main thread.
        /// </summary>
        internal void FriendsChangedInternal(DateTime dt, FriendsChangedEventData eventData)
        {
            PluginsContainer.FriendsChangedInternal(dt, eventData);

            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                  () => OnFriendsChanged(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Plain messages take the same route: plugins on the receiving thread, then OnMessage
        /// through the dispatcher.
        /// </summary>
        internal void MessageInternal(DateTime dt, MessageEventData eventData)
        {
            PluginsContainer.MessageInternal(dt, eventData);

            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                  () => OnMessage(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Notification messages take the same route, ending in OnNotificationMessage.
        /// </summary>
        internal void NotificationMessageInternal(DateTime dt, NotificationEventData eventData)
        {
            PluginsContainer.NotificationMessageInternal(dt, eventData);

            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                   () => OnNotificationMessage(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Session release skips PluginsContainer, so plugins get no callback for this event and
        /// only the OnSessionReleased hook runs.
        /// </summary>
        internal void SessionReleasedInternal(DateTime dt, SessionReleasedEventData eventData)
        {
            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnSessionReleased(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Three consumers in a fixed order: plugins, then ProviderManager, then
        /// OnApplicationModified on the main thread.
        /// </summary>
        internal void ApplicationModifiedInternal(DateTime dt, ApplicationModifiedEventData eventData)
        {
            PluginsContainer.ApplicationModifiedInternal(dt, eventData);
            // Providers receive dt and the event on the receiving thread and outside the try
            // block, so they have processed the change before the hook is queued, and an exception
            // here skips the hook.
            ProviderManager.OnApplicationModified(dt, eventData);

            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnApplicationModified(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Mirrors ApplicationModifiedInternal for game changes: plugins, then ProviderManager,
        /// then OnGameModified.
        /// </summary>
        internal void GameModifiedInternal(DateTime dt, GameModifiedEventData eventData)
        {
            PluginsContainer.GameModifiedInternal(dt, eventData);
            // Providers update from the game change before the hook is queued; an exception here
            // propagates and skips the hook.
            ProviderManager.OnGameModified(dt, eventData);

            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnGameModified(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Before the hook is queued, an optional text state handler is given the list of changed
        /// languages.
        /// </summary>
        internal void GameStringsModifiedInternal(DateTime dt, StringsModifiedEventData eventData)
        {
            PluginsContainer.GameStringsModifiedInternal(dt, eventData);

            try
            {                
                // TryGet can yield null, and the check below then skips the update. When present,
                // the handler runs on the receiving thread and has returned before
                // OnStringsModified is queued. Because it is inside the try block, an exception
                // from it skips the hook and is only logged.
                ITextStateHandler textStateHandler = InstanceProvider.TryGet<ITextStateHandler>();
                if (textStateHandler != null)
                    textStateHandler.HandleStringsModified(eventData.ModifiedLanguages);

                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnStringsModified(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }            
        }

        /// <summary>
        /// User state changes go to plugins first, then to OnUserStateChange on the main thread.
        /// </summary>
        internal void UserStateChangeInternal(DateTime dt, UserStateChangeEventData eventData)
        {
            PluginsContainer.UserStateChangeInternal(dt, eventData);

            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnUserStateChange(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// The product list is typed with the base UserProduct model, independent of TUser.
        /// </summary>
        internal void UserProductsInternal(DateTime dt, UserProductsEventData<Multiplayer.Users.UserProduct> eventData)
        {
            PluginsContainer.UserProductsInternal(dt, eventData);

            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnUserProducts(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Generic event data with no dedicated type takes the same route, ending in OnData.
        /// </summary>
        internal void DataInternal(DateTime dt, EventData eventData)
        {
            PluginsContainer.DataInternal(dt, eventData);

            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnData(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// This is the only handler typed by TUser; the plugin call passes TUser explicitly so
        /// plugins see the same user model as OnUserChange.
        /// </summary>
        internal void UserChangeInternal(DateTime dt,UserChangeEventData<TUser> eventData)
        {
            PluginsContainer.UserChangeInternal<TUser>(dt, eventData);

            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnUserChange(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// The batched form of user changes is untyped and reaches OnUserChanges.
        /// </summary>
        internal void UserChangesInternal(DateTime dt, UserChangesEventData eventData)
        {
            PluginsContainer.UserChangesInternal(dt, eventData);

            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnUserChanges(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Payment events go to plugins first, then to OnPayment on the main thread.
        /// </summary>
        internal void PaymentInternal(DateTime dt, PaymentEventData eventData)
        {
            PluginsContainer.PaymentInternal(dt, eventData);

            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnPayment(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// No plugin call here; instead an optional bonus manager records the claim before the hook
        /// is queued.
        /// </summary>
        internal void ClaimBonusInternal(DateTime dt, ClaimBonusEventData eventData)
        {
            try
            {
                // With no bonus manager available, the claim is not recorded but OnClaimBonus is
                // still queued. If RegisterClaim throws, the hook is skipped and the exception is
                // only logged.
                IBonusManager bonusManager = InstanceProvider.TryGet<IBonusManager>();
                if (bonusManager != null)
                    bonusManager.RegisterClaim(eventData);

                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnClaimBonus(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Carries only a bonus action key rather than event data, and bypasses plugins entirely.
        /// </summary>
        internal void PerformClaimBonusInternal(DateTime dt, string bonusActionKey)
        {
            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnPerformClaimBonus(bonusActionKey)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// User notifications bypass plugins and go straight to OnNotification on the main thread.
        /// </summary>
        internal void NotificationInternal(DateTime dt,UserNotificationEventData eventData)
        {
            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => OnNotification(eventData)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// ChatMessages event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnChatMessages(ChatMessagesEventData eventData)
        {}

        /// <summary>
        /// Custom event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnCustom(CustomEventData eventData)
        {}

        /// <summary>
        /// FriendsChanged event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnFriendsChanged(FriendsChangedEventData eventData)
        {}

        /// <summary>
        /// Message event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnMessage(MessageEventData eventData)
        {}

        /// <summary>
        /// NotificationMessage event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnNotificationMessage(NotificationEventData eventData)
        {}

        /// <summary>
        /// SessionReleased event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnSessionReleased(SessionReleasedEventData eventData)
        {}

        /// <summary>
        /// ApplicationModified event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnApplicationModified(ApplicationModifiedEventData eventData)
        {}

        /// <summary>
        /// GameModified event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnGameModified(GameModifiedEventData eventData)
        {}

        /// <summary>
        /// StringsModified event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnStringsModified(StringsModifiedEventData eventData)
        {}

        /// <summary>
        /// UserStateChanged event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnUserStateChange(UserStateChangeEventData eventData)
        {}

        /// <summary>
        /// UserProducts event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnUserProducts(UserProductsEventData<Multiplayer.Users.UserProduct> eventData)
        {}
        

        /// <summary>
        /// Data event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnData(EventData eventData)
        {        }

        /// <summary>
        /// UserChange event
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnUserChange(UserChangeEventData<TUser> eventData)
        {        }

        /// <summary>
        /// TUser change event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnUserChanges(UserChangesEventData eventData)
        {}

        /// <summary>
        /// Payment event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnPayment(PaymentEventData eventData)
        {}

        /// <summary>
        /// Bonus event.
        /// </summary>
        /// <param name="eventData">Event</param>
        protected virtual void OnClaimBonus(ClaimBonusEventData eventData)
        {}

        /// <summary>
        /// PerformClaimBonus event.
        /// </summary>
        /// <param name="bonusActionKey">Bonus action key</param>
        protected virtual void OnPerformClaimBonus(string bonusActionKey)
        {}

        /// <summary>
        /// Notification event.
        /// </summary>
        /// <param name="eventData">Notification data</param>
        protected virtual void OnNotification(UserNotificationEventData eventData)
        { }

        /// <summary>
        /// Called only from ChatMessagesInternal with the exception, a method label and the event;
        /// its body is empty, so overriding or filling it is the single place to add chat error
        /// handling.
        /// </summary>
        private void HandleError(Exception ex, string method, IEventData eventData)
        {
        }
    }
}
