/*
 * Collects push notifications into an observable list the UI can bind to, giving each a local ID
 * and receive time and raising an event after it is added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QRMobile.Infrastructure
{
    /// <summary>A push notification the app received: its title, text and the item it links to.</summary>
    public class NotificationItem
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string Link { get; set; }
        public DateTime ReceivedUtc { get; set; }
    }

    /// <summary>The push notifications received while the app runs, newest first.</summary>
    public class Notifications
    {
        public ObservableCollection<NotificationItem> Items { get; } = new ObservableCollection<NotificationItem>();

        public event Action<NotificationItem> OnNotificationReceived;

        public void OnReceivePushNotification(IDictionary<string, object> data)
        {
            // Gives null when the payload itself is null, lacks the key, or holds a null value;
            // other values are turned into strings.
            string Value(string key) => data != null && data.TryGetValue(key, out var v) ? v?.ToString() : null;
            var item = new NotificationItem
            {
                ID = Items.Select(i => i.ID).DefaultIfEmpty().Max() + 1,
                Title = Value("title"),
                Body = Value("body"),
                Link = Value("link"),
                ReceivedUtc = DateTime.UtcNow
            };
            // Inserting at index 0 keeps the newest first for bound views.
            Items.Insert(0, item);
            // The event fires after insertion, so handlers already find the item in Items.
            OnNotificationReceived?.Invoke(item);
        }
    }
}
