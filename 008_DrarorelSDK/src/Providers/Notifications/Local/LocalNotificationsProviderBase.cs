/*
 * Collects notification sources keyed by priority and, each time the app pauses, turns them into
 * scheduled messages through a subclass hook. OnInit reads a per-pause cap and a quiet-hour window
 * from settings (defaults 10, 20 and 8) and subscribes to PauseManager.OnPaused; OnDeInit
 * unsubscribes and drops all sources. On pause, sources are walked in ascending priority key, and
 * each one that yields a message list uses up one slot of the cap. Messages whose source asks for
 * quiet time are pushed out of the night window before being handed to ScheduleLocalNotification.
 * The source list is emptied after every pause, so sources must be registered again before the
 * next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarorel.Diagnostics;
using Drarorel.Providers;
using Drarorel.Providers.Models;
using Drarorel.Collections;
using Drarorel.SDK.Runtime;

namespace Drarorel.SDK.Providers.Notifications.Local
{
    public abstract class LocalNotificationsProviderBase : ProviderBase<ProviderSettings>, ILocalNotificationProvider
    {
        #region variables

        /// <summary>
        /// SortedList enumerates in ascending key order, so a smaller priority number is scheduled
        /// first and wins a slot when the cap is reached.
        /// </summary>
        private readonly SortedList<int, ILocalNotification> localNotificationSortedList = new SortedList<int, ILocalNotification>();

        /// <summary>
        /// These three are assigned only in OnInit; before that they are zero, so a pause before
        /// init would schedule nothing.
        /// </summary>
        private int maxNotificationPerTime;
        private int quietTimeStartHour;
        private int quietTimeEndHour;

        #endregion

        #region Constructor

        protected LocalNotificationsProviderBase()
        {
        }

        #endregion

        /// <summary>
        /// Platform hook that delivers one message; it is called once per message, after any
        /// quiet-time shift has been written into NotifyTime.
        /// </summary>
        protected abstract void ScheduleLocalNotification(LocalNotificationMessage notification);

        #region Initialization

        protected override void OnInit()
        {
            Logger.WriteDebug(TAG, "Init abstract local notification provider settings=" + settings, null, null, LogOutputFlags.None, null);

            // The second argument to GetInt32 is the fallback when the key is absent, matching the
            // value used when settings is null.
            maxNotificationPerTime = settings != null ? settings.GetInt32("maxNotifications", 10) : 10;
            quietTimeStartHour = settings != null ? settings.GetInt32("quietTimeStart", 20) : 20;
            quietTimeEndHour = settings != null ? settings.GetInt32("quietTimeEnd", 8) : 8;

            // Scheduling happens only from this pause event, and OnDeInit must remove the same
            // handler.
            PauseManager.OnPaused += HandleOnPause;

            // Moves the base state from Initializing to Initialized; without it the provider stays
            // Initializing.
            InitFinished(true);
        }

        protected override void OnDeInit()
        {
            PauseManager.OnPaused -= HandleOnPause;

            localNotificationSortedList.Clear();
        }

        #endregion

        #region Notifcations API

        public void RegisterNotification(int priority, ILocalNotification notification)
        {
            // One source per priority: a duplicate key replaces the earlier source after a warning
            // rather than adding a second entry.
            if (localNotificationSortedList.ContainsKey(priority))
            {
                Logger.WriteWarning(TAG, "Priority already taken.", null, null, LogOutputFlags.None, null);
                localNotificationSortedList[priority] = notification;
            }
            else
            {
                localNotificationSortedList.Add(priority, notification);
            }
        }

        private void ScheduleLocalNotifications()
        {
            Logger.WriteDebug(TAG, "Schedule local notifications", null, null, LogOutputFlags.None, null);

            // Slots count sources, not messages: with a cap of 10, a source returning 3 messages
            // still uses only one slot.
            int remainingSlots = maxNotificationPerTime;
            foreach (KeyValuePair<int, ILocalNotification> it in localNotificationSortedList)
            {
                if (remainingSlots <= 0)
                {
                    break;
                }

                // A source whose GetMessages returns null schedules nothing and leaves the slot
                // free for the next priority.
                if (SheduleLocalNotification(it.Value))
                {
                    --remainingSlots;
                }
            }

            // Sources beyond the cap are dropped along with the scheduled ones, not kept for the
            // next pause.
            localNotificationSortedList.Clear();
        }

        private bool SheduleLocalNotification(ILocalNotification localNotification)
        {
            List<LocalNotificationMessage> messages = localNotification.GetMessages();

            if (messages != null)
            {
                Logger.WriteDebug(TAG, "SheduleLocalNotification count" + messages.Count, null, null, LogOutputFlags.None, null);

                foreach (LocalNotificationMessage localNotificationMessage in messages)
                {
                    if (localNotification.IsQuietTimeEnabled)
                    {
                        DateTime date = localNotificationMessage.NotifyTime;
                        int notificationHour = date.Hour;
                        Logger.WriteDebug(TAG, "IsQuietTime notification schedule time: " + date + " notification hour " + notificationHour, null, null, LogOutputFlags.None, null);
                        // With start 20 and end 8, hours 21 to 23 and 0 to 7 count as quiet;
                        // because the comparison is strict, 20:xx and 8:xx are left as they are.
                        if (notificationHour > quietTimeStartHour || notificationHour < quietTimeEndHour)
                        {
                            // Hours to reach the end hour, wrapped past midnight: 22:00 gives (24
                            // + 8 - 22) % 24 = 10, landing at 08:00 the next day.
                            int addHours = (24 + quietTimeEndHour - notificationHour) % 24;
                            // Minutes are kept, so one more hour is added: 03:15 gives 5 + 1 = 6
                            // hours and lands at 09:15.
                            if (date.Minute > 0)
                            {
                                ++addHours;
                            }

                            date = date.AddHours(addHours);
                        }

                        Logger.WriteDebug(TAG, "New schedule time: " + date, null, null, LogOutputFlags.None, null);

                        // Writes back into the message object the source returned, so the source
                        // sees the shifted time too.
                        localNotificationMessage.NotifyTime = date;
                    }

                    ScheduleLocalNotification(localNotificationMessage);
                }

                return true;
            }

            return false;
        }

        #endregion

        #region Private methods

        private void HandleOnPause()
        {
            ScheduleLocalNotifications();
        }

        #endregion
    }
}
