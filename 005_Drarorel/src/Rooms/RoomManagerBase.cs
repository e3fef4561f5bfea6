/*
 * Base for room managers. It holds the current room and its ID and routes room events from an
 * event data locator to overridable handlers. The constructor takes the EventDataConsumer from
 * InstanceProvider and keeps its Locator. ReRegisterDataEvents registers five built-in event
 * types, then lets subclasses add more through OnRegisterRoomEvents and RegisterRoomDataEvent.
 * Each built-in handler hands its work to the main-thread dispatcher. Connecting, sending, the
 * timer and reacting to room ID changes are left to subclasses.
 */
using System;

using Drarorel.Runtime;
using Drarorel.Serialization;
using Drarorel.Runtime.Services;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer;
using Drarorel.Net;
using Drarorel.Rooms;
using Drarorel.Principal;
using Drarorel.Context;
using Drarorel.Core;
using Drarorel.Multiplayer.Context;
using Drarorel.Runtime.Events;
using Drarorel.Multiplayer.Rooms.Runtime;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Users;

namespace Drarorel.Rooms
{
    public abstract class RoomManagerBase<TRoom, TRoomUser> : IRoomManagerX<TRoom, TRoomUser>, IRoomEventConsumer<TRoomUser>
        where TRoom : Multiplayer.Rooms.RoomModelT<TRoomUser>, new()
        where TRoomUser : User, new()
    {
        internal EventDataConsumer eventDataConsumer;

        /// <summary>
        /// The consumer's Locator, captured at construction; every registration and the Clear in
        /// UnregisterDataEvents go through it.
        /// </summary>
        protected internal EventDataLocator eventDataLocator;

        /// <summary>
        /// Backing field for CurrentRoomID; write it through the property so that OnRoomIdChanged
        /// runs.
        /// </summary>
        private Identifier currentRoomID;

        public abstract string Name { get; }

        public abstract int TimerIntervalMilis { get; }

        protected TRoom currentRoom;
        /// <summary>
        /// Nothing in this base class assigns this field; Connect's requiredRole argument has the
        /// same type.
        /// </summary>
        protected RoomUserRole requiredRole;

        /// <summary>
        /// Resolves the locator before any registration, because ReRegisterDataEvents and
        /// RegisterRoomDataEvent dereference eventDataLocator.
        /// </summary>
        protected RoomManagerBase()
        {
            this.eventDataConsumer = InstanceProvider.Get<EventDataConsumer>();
            this.eventDataLocator = eventDataConsumer.Locator;
        }

        public TRoom CurrentRoom
        {
            get
            {
                return currentRoom;
            }
        }

        public Identifier CurrentRoomID
        {
            get
            {
                return currentRoomID;
            }
            // Every set calls OnRoomIdChanged, even when the value is unchanged, and the call
            // comes after the field update, so the override reads the new ID.
            protected set
            {
                currentRoomID = value;
                OnRoomIdChanged();
            }
        }

        /// <summary>
        /// Virtual with a default of true; OnTimer stays abstract, so each subclass implements it
        /// even if it turns the timer off.
        /// </summary>
        public virtual bool TimerEnabled => true;

        public abstract void OnTimer();

        public abstract void OnRoomIdChanged();

        public abstract void Send(RoomMessage message, Collection<UserProductChange> changes, CompletionHandler<NullObject> completionHandler = null);

        public abstract void OnUnregisteredEvent(DateTime dateTime, ISerializable unknown, short type);

        public virtual void Reset()
        {

        }

        #region Event Handlers

        /// <summary>
        /// Only queues OnMessageConnect onto the main thread, with the arguments captured by the
        /// lambda; the other four built-in handlers below do the same.
        /// </summary>
        public void RoomMessage_Connect(DateTime dateTime, Identifier roomID, ConnectEventData<TRoomUser> data)
        {
            ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher.MainThreadExecute(() =>
            {
                OnMessageConnect(dateTime, roomID, data);
            });
        }

        public void RoomMessage_Disconnect(DateTime dateTime, Identifier roomID, DisconnectEventData data)
        {
            ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher.MainThreadExecute(() =>
            {
                OnMessageDisconnect(dateTime, roomID, data);
            });
        }

        public void RoomMessage_Text(DateTime dateTime, Identifier roomID, TextEventData data)
        {
            ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher.MainThreadExecute(() =>
            {
                OnMessageText(dateTime, roomID, data);
            });
        }

        public void RoomMessage_UserRoleChanged(DateTime dateTime, Identifier roomID, ChangedEventData data)
        {
            ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher.MainThreadExecute(() =>
            {
                OnMessageUserRoleChanged(dateTime, roomID, data);
            });
        }

        public void RoomMessage_Deprecated(DateTime dateTime, Identifier roomID, DeprecatedEventData data)
        {
            ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher.MainThreadExecute(() =>
            {
                OnMessageDeprecated(dateTime, roomID, data);
            });
        }

        #endregion

        #region Data Events

        /// <summary>
        /// Pairs with UnregisterDataEvents, which clears the locator, to restore the built-in
        /// handlers and then the subclass ones.
        /// </summary>
        internal void ReRegisterDataEvents()
        {
            eventDataLocator.Register<ConnectEventData<TRoomUser>>((short)RoomEventType.Connect, RoomMessage_Connect);
            eventDataLocator.Register<DisconnectEventData>((short)RoomEventType.Disconnect, RoomMessage_Disconnect);
            eventDataLocator.Register<TextEventData>((short)RoomEventType.Text, RoomMessage_Text);
            // Event types and handler names differ here: Tag events go to
            // OnMessageUserRoleChanged, and below, Invite events go to OnMessageDeprecated.
            eventDataLocator.Register<ChangedEventData>((short)RoomEventType.Tag, RoomMessage_UserRoleChanged);
            eventDataLocator.Register<DeprecatedEventData>((short)RoomEventType.Invite, RoomMessage_Deprecated);

            // Only the subclass step is guarded. An exception there is logged and swallowed,
            // leaving the five built-in handlers registered, while a failure in the lines above
            // reaches the caller.
            try
            {

                OnRegisterRoomEvents();
            }
            catch (Exception e)
            {
                Logger.WriteError(e, "RoomManagerBase.OnRegisterDataEvents", "Error performing data (room) events registration!", null);
            }

        }

        internal void UnregisterDataEvents()
        {
            // Clears the whole locator, not only the entries this class added.
            eventDataLocator.Clear();
        }

        /// <summary>
        /// Adds event types beyond the five built-in ones. The handler is passed straight to the
        /// locator, so the base does not wrap it in a main-thread dispatch as it does the built-in
        /// ones.
        /// </summary>
        protected void RegisterRoomDataEvent<T>(short typeID, Action<DateTime, Identifier, T> performHandler = null) where T : class, ISerializable, new()
        {
            eventDataLocator.Register<T>(typeID, performHandler);
        }

        /// <summary>
        /// Runs inside the try in ReRegisterDataEvents, so any exception thrown here is logged and
        /// not rethrown.
        /// </summary>
        protected virtual void OnRegisterRoomEvents()
        {

        }

        protected virtual void OnMessageConnect(DateTime dateTime, Identifier roomID, ConnectEventData<TRoomUser> data)
        {

        }

        protected virtual void OnMessageDisconnect(DateTime dateTime, Identifier roomID, DisconnectEventData data)
        {

        }

        protected virtual void OnMessageText(DateTime dateTime, Identifier roomID, TextEventData data)
        {

        }

        protected virtual void OnMessageUserRoleChanged(DateTime dateTime, Identifier roomID, ChangedEventData data)
        {

        }

        protected virtual void OnMessageDeprecated(DateTime dateTime, Identifier roomID, DeprecatedEventData data)
        {

        }

        #endregion

        public abstract void Connect(Identifier roomID, ServerDescriptor server, CustomTable properties, RoomUserRole requiredRole, CompletionHandler<TRoom> handler);

        public abstract void Disconnect(CustomTable properties, CompletionHandler<NullObject> handler);

        public abstract void Reconnect();
    }
}
