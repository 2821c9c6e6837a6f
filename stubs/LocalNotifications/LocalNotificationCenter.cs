// Stand-in for the device's local notification service (the operating system's scheduler that the game hands its
// reminders to; not here). It keeps every notification scheduled and not cancelled, as the device's queue does;
// nothing is shown. A test reads Scheduled.
using System;
using System.Collections;
using System.Collections.Generic;

namespace LocalNotifications
{
    /// <summary>A notification as the device keeps it.</summary>
    public sealed class LocalNotification
    {
        /// The name the game knows it by.
        public string Id;
        public string Title;
        public string Body;
        public string ActionText;
        public string TickerText;
        public string IconName;
        public string ChannelId;
        public string ChannelTitle;
        public DateTime FireTime;
        /// The data the device hands back when the player opens the notification.
        public IDictionary Data;
    }

    /// <summary>The device's queue of scheduled notifications.</summary>
    public static class LocalNotificationCenter
    {
        private static readonly List<LocalNotification> s_scheduled = new List<LocalNotification>();

        /// <summary>The notifications waiting to be shown, in scheduling order.</summary>
        public static IList<LocalNotification> Scheduled { get { return s_scheduled.AsReadOnly(); } }

        /// <summary>Queues the notification.</summary>
        public static void Schedule(LocalNotification notification)
        {
            if (notification == null) throw new ArgumentNullException(nameof(notification));
            s_scheduled.Add(notification);
        }

        /// <summary>Removes every queued notification.</summary>
        public static void CancelAll()
        {
            s_scheduled.Clear();
        }
    }
}
