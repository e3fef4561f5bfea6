/*
 * Fans out multiplayer events to the plugins loaded in the shared, static plugin collection
 * inherited from the base container. Each static method returns early when that collection is
 * empty. Otherwise it walks the collection by index and passes the timestamp and event payload,
 * unchanged, to each plugin that implements the matching routing interface, in collection order.
 * Most events go to IPluginRoutedEventConsumer. User-change events go only to
 * IPluginRoutedEventConsumerTUser of the same user type. Connection events try the typed interface
 * first and fall back to the untyped one. Every method catches and logs exceptions itself, so a
 * plugin's exception never reaches the caller.
 */
using System;

using Drarorel.Data;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Plugins;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Channels.Events;
using Drarorel.Multiplayer.Games.Events;
using Drarorel.Multiplayer.Languages.Events;
using Drarorel.Multiplayer.Products.Events;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Users.Events;
using Drarorel.Multiplayer.Payments.Events;
using Drarorel.Runtime.Services;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Plugins
{
    /// <summary>
    /// The class declares no fields of its own; all dispatch reads the static plugins collection of
    /// the base class, so any instance and every method here sees the same set of plugins.
    /// </summary>
    public class PluginsContainer : Drarorel.Plugins.PluginsContainer
    {
        /// <summary>
        /// Only chains to the base constructor; the dispatch methods below are static and need no
        /// instance.
        /// </summary>
        public PluginsContainer() : base() { }

        #region Internal methods

        /// <summary>
        /// Forwards chat message events to each plugin implementing IPluginRoutedEventConsumer;
        /// plugins without that interface are passed over without any log entry.
        /// </summary>
        internal static void ChatMessagesInternal(DateTime dt, ChatMessagesEventData eventData)
        {
            // Leaves before entering the try block when there is nothing to notify, so an empty
            // container does no work and writes no log.
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                // Index order is collection order: with plugins A, B and C, A always handles the
                // event before B, and B before C.
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    // The is test filters by interface before the cast, so the cast below cannot
                    // fail; a null entry also fails the is test and is skipped.
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).ChatMessagesInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                // The try wraps the whole loop, so if B throws, C is not notified for this event;
                // the exception is logged under this method's name and not rethrown.
                Logger.WriteError(exception, "PluginsContainer.ChatMessagesInternal");
            }
        }

        /// <summary>
        /// Same dispatch as ChatMessagesInternal, for custom events, with the same early return and
        /// the same stop-on-first-exception behaviour.
        /// </summary>
        internal static void CustomInternal(DateTime dt, CustomEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                // Each method repeats the bound on plugins.Count while indexing plugins.Values, so
                // both must describe the same collection.
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).CustomInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.CustomInternal");
            }
        }

        /// <summary>
        /// Routes friend list change events to IPluginRoutedEventConsumer plugins, following the
        /// pattern above.
        /// </summary>
        internal static void FriendsChangedInternal(DateTime dt, FriendsChangedEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).FriendsChangedInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.FriendsChangedInternal");
            }
        }

        /// <summary>
        /// Routes general message events to IPluginRoutedEventConsumer plugins; the dt argument is
        /// passed through untouched, with no clock read here.
        /// </summary>
        internal static void MessageInternal(DateTime dt, MessageEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).MessageInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.MessageInternal");
            }
        }

        /// <summary>
        /// Routes notification events to IPluginRoutedEventConsumer plugins; the method name and
        /// the interface method it calls match even though the payload type is
        /// NotificationEventData.
        /// </summary>
        internal static void NotificationMessageInternal(DateTime dt, NotificationEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).NotificationMessageInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.NotificationMessageInternal");
            }
        }

        /// <summary>
        /// Routes application modification events to IPluginRoutedEventConsumer plugins.
        /// </summary>
        internal static void ApplicationModifiedInternal(DateTime dt, ApplicationModifiedEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).ApplicationModifiedInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.ApplicationModifiedInternal");
            }
        }

        /// <summary>
        /// Routes game modification events to IPluginRoutedEventConsumer plugins.
        /// </summary>
        internal static void GameModifiedInternal(DateTime dt, GameModifiedEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).GameModifiedInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.GameModifiedInternal");
            }
        }

        /// <summary>
        /// Routes game string modification events, carried as StringsModifiedEventData, to
        /// IPluginRoutedEventConsumer plugins.
        /// </summary>
        internal static void GameStringsModifiedInternal(DateTime dt, StringsModifiedEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).GameStringsModifiedInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.GameStringsModifiedInternal");
            }
        }

        /// <summary>
        /// Routes user state change events to IPluginRoutedEventConsumer plugins.
        /// </summary>
        internal static void UserStateChangeInternal(DateTime dt, UserStateChangeEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).UserStateChangeInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.UserStateChangeInternal");
            }
        }

        /// <summary>
        /// The payload type is closed over UserProduct, so unlike the user-change methods below
        /// this one is not generic and needs no user type from the caller.
        /// </summary>
        internal static void UserProductsInternal(DateTime dt, UserProductsEventData<UserProduct> eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).UserProductsInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.UserProductsInternal");
            }
        }

        /// <summary>
        /// Takes the base EventData type, so a caller can pass any event data subtype; plugins
        /// receive it typed only as EventData.
        /// </summary>
        internal static void DataInternal(DateTime dt, EventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).DataInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.DataInternal");
            }
        }

        /// <summary>
        /// Routes user changes events to IPluginRoutedEventConsumer plugins; compare
        /// UserChangeInternal, which uses the typed interface instead.
        /// </summary>
        internal static void UserChangesInternal(DateTime dt, UserChangesEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).UserChangesInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.UserChangesInternal");
            }
        }

        /// <summary>
        /// Routes payment events to IPluginRoutedEventConsumer plugins, with the same early return
        /// and logging as the other methods.
        /// </summary>
        internal static void PaymentInternal(DateTime dt, PaymentEventData eventData)
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumer)
                    {
                        ((IPluginRoutedEventConsumer)PluginsContainer.plugins.Values[idx]).PaymentInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.PaymentInternal");
            }
        }

        /// <summary>
        /// Only plugins implementing IPluginRoutedEventConsumerTUser closed over this exact TUser
        /// receive the event; a plugin built for another user type fails the is test, and plugins
        /// with only the untyped interface get nothing.
        /// </summary>
        internal static void UserChangeInternal<TUser>(DateTime dt, UserChangeEventData<TUser> eventData)
            where TUser : UserModel, new()
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                for (int idx = 0; idx < PluginsContainer.plugins.Count; idx++)
                {
                    // Closed generic types differ per TUser, so calling with one user type never
                    // reaches a plugin registered for another.
                    if (PluginsContainer.plugins.Values[idx] is IPluginRoutedEventConsumerTUser<TUser>)
                    {
                        ((IPluginRoutedEventConsumerTUser<TUser>)PluginsContainer.plugins.Values[idx]).UserChangeInternal(dt, eventData);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "PluginsContainer.UserChangeInternal");
            }
        }

        /// <summary>
        /// Reports a connection attempt to plugins, choosing per plugin between the full typed
        /// result and a flattened form for plugins that only know the untyped interface.
        /// </summary>
        internal static void UserConnectedInternal<TUser>(
            ConnectionStatus connectionStatus,
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup	connectionSetup,
            bool newSession)
            where TUser : UserModel, new()
        {
            if (CollectionUtil.IsNullOrEmpty(PluginsContainer.plugins.Values))
            {
                return;
            }

            try
            {
                // Reads Values once into a local that serves for both the bound and the indexing,
                // unlike the other methods.
                var plugins = PluginsContainer.plugins.Values;

                for (int idx = 0; idx < plugins.Count; idx++)
                {
                    // The typed interface is tested first, so a plugin implementing both
                    // interfaces gets only UserConnectedInternal and never OnUserConnected for the
                    // same connection.
                    if (plugins[idx] is IPluginRoutedEventConsumerTUser<TUser>)
                    {
                        // The (1) and (2) markers in the debug text show which branch a plugin
                        // took.
                        Logger.WriteDebug("PluginsContainer.UserConnectedInternal", "Notifying plugin (1) " + plugins[idx].Name);
                        ((IPluginRoutedEventConsumerTUser<TUser>)plugins[idx]).UserConnectedInternal(connectionStatus, args, connectionSetup, newSession);
                    }
                    else if (plugins[idx] is IPluginRoutedEventConsumer)
                    {
                        // The fallback passes args.Error as is and reads State, SessionID and Nid
                        // from args.Result, giving null for all three when no result is set;
                        // newSession is not passed on this path.
                        Logger.WriteDebug("PluginsContainer.UserConnectedInternal", "Notifying plugin (2) " + plugins[idx].Name);
                        ((IPluginRoutedEventConsumer)plugins[idx]).OnUserConnected(
                            connectionStatus,
                            args.Error, 
                            args.Result == null ? null : args.Result.State,
                            args.Result == null ? null : args.Result.SessionID,
                            args.Result == null ? null : args.Result.Nid,
                            connectionSetup);
                    }
                    else
                    {
                        // Plugins implementing neither interface are logged by name and skipped.
                        Logger.WriteDebug("PluginsContainer.UserConnectedInternal", "NOT Notifying plugin " + plugins[idx].Name);
                    }
                }
            }
            catch (Exception exception)
            {
                // As in the other methods, an exception ends notification for the remaining
                // plugins and is logged rather than rethrown.
                Logger.WriteError(exception, "PluginsContainer.UserConnectedInternal");
            }
        }

        #endregion
    }
}
