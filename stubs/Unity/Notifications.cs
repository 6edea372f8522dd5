// Stand-in for the phone's local notifications (Area730.Notifications): a notification scheduled or cancelled
// is printed.
using System;

namespace Area730.Notifications
{
    public class NotificationBuilder
    {
        readonly int id;
        readonly string title, text;
        int delay;

        public NotificationBuilder(int id, string title, string text)
        {
            this.id = id;
            this.title = title;
            this.text = text;
        }

        /// <summary>
        /// These setters ignore their arguments and store nothing, unlike the plugin's builder,
        /// which keeps each option for the notification it posts.
        /// </summary>
        public NotificationBuilder setDefaults(int defaults) { return this; }
        public NotificationBuilder setAlertOnlyOnce(bool once) { return this; }
        public NotificationBuilder setSmallIcon(string icon) { return this; }
        public NotificationBuilder setLargeIcon(string icon) { return this; }
        public NotificationBuilder setRepeating(bool repeating) { return this; }
        public NotificationBuilder setAutoCancel(bool autoCancel) { return this; }

        /// <summary>The delay in milliseconds.</summary>
        public NotificationBuilder setDelay(int delay)
        {
            this.delay = delay;
            return this;
        }

        public NotificationBuilder build() { return this; }

        public override string ToString()
        {
            return id + " \"" + title + "\" \"" + text + "\" in " + delay / 1000 + " s";
        }
    }

    public static class AndroidNotifications
    {
        public static void scheduleNotification(NotificationBuilder notification)
        {
            Console.WriteLine("notification scheduled: " + notification);
        }

        public static void cancelNotification(int id)
        {
            Console.WriteLine("notification cancelled: " + id);
        }
    }
}
