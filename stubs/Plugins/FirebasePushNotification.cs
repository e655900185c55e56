// Stand-in for Plugin.FirebasePushNotification (no push service here): it delivers nothing unless a test or the host's `push` command raises a notification.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.FirebasePushNotification
{
    public enum NotificationCategoryType { Default, Custom, Dismiss }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "", NotificationCategoryType type = NotificationCategoryType.Default)
        { Data = data; Identifier = identifier; Type = type; }
        public IDictionary<string, object> Data { get; }
        public string Identifier { get; }
        public NotificationCategoryType Type { get; }
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);
    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);
    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public interface IFirebasePushNotification
    {
        string Token { get; }
        string[] SubscribedTopics { get; }
        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
        event FirebasePushNotificationDataEventHandler OnNotificationDeleted;
        void Subscribe(string topic);
        void Subscribe(string[] topics);
        void Unsubscribe(string topic);
        void Unsubscribe(string[] topics);
        void UnsubscribeAll();
        void RegisterForPushNotifications();
        void UnregisterForPushNotifications();
        void ClearAllNotifications();
    }

    /// <summary>
    /// The push client. There is no push service: Token stays null until a test or the host calls RaiseTokenRefresh, and notifications
    /// come only from RaiseNotificationReceived / RaiseNotificationOpened / RaiseNotificationDeleted.
    /// </summary>
    public static class CrossFirebasePushNotification
    {
        static readonly Client client = new Client();
        // the console host's `push title=...; body=...; link=...` delivers a message as the push service would
        static CrossFirebasePushNotification() => Xamarin.Forms.ConsoleHost.Pushed += text =>
            client.Received(text.Split(';').Select(p => p.Split(new[] { '=' }, 2)).Where(kv => kv.Length == 2).ToDictionary(kv => kv[0].Trim(), kv => (object)kv[1].Trim()));
        public static IFirebasePushNotification Current => client;

        public static void RaiseTokenRefresh(string token) { client.Token = token; client.TokenRefresh(token); }
        public static void RaiseNotificationReceived(IDictionary<string, object> data) => client.Received(data);
        public static void RaiseNotificationOpened(IDictionary<string, object> data, string identifier = "") => client.Opened(data, identifier);
        public static void RaiseNotificationDeleted(IDictionary<string, object> data) => client.Deleted(data);

        sealed class Client : IFirebasePushNotification
        {
            readonly List<string> topics = new List<string>();
            public string Token { get; set; }
            public string[] SubscribedTopics { get { lock (topics) return topics.ToArray(); } }
            public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
            public event FirebasePushNotificationDataEventHandler OnNotificationReceived;
            public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
            public event FirebasePushNotificationDataEventHandler OnNotificationDeleted;
            public void TokenRefresh(string token) => OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
            public void Received(IDictionary<string, object> data) => OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
            public void Opened(IDictionary<string, object> data, string id) => OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data, id));
            public void Deleted(IDictionary<string, object> data) => OnNotificationDeleted?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
            /// <summary>
            /// Topics are only kept in this list; the plugin also subscribes the device with
            /// Firebase Cloud Messaging.
            /// </summary>
            public void Subscribe(string topic) { lock (topics) if (!topics.Contains(topic)) topics.Add(topic); }
            public void Subscribe(string[] many) { foreach (var t in many) Subscribe(t); }
            public void Unsubscribe(string topic) { lock (topics) topics.Remove(topic); }
            public void Unsubscribe(string[] many) { foreach (var t in many) Unsubscribe(t); }
            public void UnsubscribeAll() { lock (topics) topics.Clear(); }
            /// <summary>
            /// Does nothing and produces no token, whereas the plugin registers with Firebase and
            /// then reports a token through OnTokenRefresh.
            /// </summary>
            public void RegisterForPushNotifications() { }
            /// <summary>
            /// Only forgets Token here; the plugin also unregisters the device from Firebase.
            /// </summary>
            public void UnregisterForPushNotifications() { Token = null; }
            /// <summary>
            /// Clears nothing; the plugin removes the notifications the system is showing.
            /// </summary>
            public void ClearAllNotifications() { }
        }
    }
}
