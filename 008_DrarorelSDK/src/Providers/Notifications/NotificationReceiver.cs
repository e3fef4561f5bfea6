/*
 * Unity component that turns string callbacks from the notification layer into static C# events.
 * Each public Dispatch method logs its single string argument and then forwards it unchanged
 * through Helpers.Dispatch to the matching event. Because the events are static, a call on any
 * instance reaches every subscriber, and listeners subscribe on the class rather than on a
 * particular component.
 */
using System;
using Drarorel.ClientSDK.Core;
using Drarorel.SDK.Utilities;
using UnityEngine;
using Drarorel.Diagnostics;
using Drarorel.SDK.Providers.Notifications;
using Logger = Drarorel.Diagnostics.Logger;

namespace Drarorel.SDK.Providers.Notifications
{
    public class NotificationReceiver : MonoBehaviour
    {
        #region Static

        /// <summary>
        /// Public and writable, so changing it changes the log tag for every instance.
        /// </summary>
        public static string TAG = "NotificationReceiver";

        #endregion

        /// <summary>
        /// One event per callback kind; each one carries the raw string passed to the Dispatch
        /// method of the same name.
        /// </summary>
        public static event Action<string> OnError;
        public static event Action<string> OnMessage;
        public static event Action<string> OnNotificationOpened;
        public static event Action<string> OnRegistered;
        public static event Action<string> OnRegisteredFailed;
        public static event Action<string> OnUnregistered;
        public static event Action<string> OnDeleteMessages;

        public void DispatchOnError(string errorId)
        {
            // Errors are logged as warnings; every other callback is logged at debug level.
            Logger.WriteWarning(TAG, "Error: " + errorId, null, null, LogOutputFlags.None, null);
            Helpers.Dispatch(OnError, errorId);
        }

        public void DispatchOnMessage(string message)
        {
            Logger.WriteDebug(TAG, "DispatchOnMessage Message: " + message, null, null, LogOutputFlags.None, null);
            Helpers.Dispatch(OnMessage, message);
        }

        public void DispatchOnNotificationOpened(string message)
        {
            Logger.WriteDebug(TAG, "DispatchOnNotificationOpened Message: " + message, null, null, LogOutputFlags.None, null);
            Helpers.Dispatch(OnNotificationOpened, message);
        }

        public void DispatchOnRegistered(string registrationId)
        {
            Logger.WriteDebug(TAG, "DispatchOnRegistered registerID: " + registrationId, null, null, LogOutputFlags.None, null);
            Helpers.Dispatch(OnRegistered, registrationId);
        }

        public void DispatchOnRegisteredFailed(string error)
        {
            Logger.WriteDebug(TAG, "DispatchOnRegisteredFailed error: " + error, null, null, LogOutputFlags.None, null);
            Helpers.Dispatch(OnRegisteredFailed, error);
        }

        public void DispatchOnUnregistered(string registrationId)
        {
            Logger.WriteDebug(TAG, "Unregistered: " + registrationId, null, null, LogOutputFlags.None, null);
            Helpers.Dispatch(OnUnregistered, registrationId);
        }
        
        /// <summary>
        /// The count arrives and is passed on as text; it is not parsed here.
        /// </summary>
        public void DispatchOnDeleteMessages(string total)
        {
            Logger.WriteDebug(TAG, "DeleteMessages: " + total, null, null, LogOutputFlags.None, null);
            Helpers.Dispatch(OnDeleteMessages, total);
        }
    }
}
