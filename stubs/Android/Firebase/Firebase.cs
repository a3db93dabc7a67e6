// Stands in for the Android platform (Firebase instance id and Cloud Messaging, Firebase.Iid and
// Firebase.Messaging), written from the app's calls. The phone keeps one registration token (in
// its data folder); the device delivers messages and token refreshes through AndroidSystem.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Android.App;
using Android.StandIn;

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        static readonly object gate = new object();
        static readonly FirebaseInstanceId instance = new FirebaseInstanceId();
        string token;

        FirebaseInstanceId() { }

        public static FirebaseInstanceId Instance => instance;

        /// <summary>This app instance's registration token; made on first use and kept in the
        /// phone's data folder.</summary>
        public string Token
        {
            get
            {
                lock (gate)
                {
                    if (token == null)
                    {
                        var file = TokenFile();
                        token = File.Exists(file) ? File.ReadAllText(file).Trim() : null;
                        if (string.IsNullOrEmpty(token))
                            token = Renew();
                    }
                    return token;
                }
            }
        }

        internal string Renew()
        {
            lock (gate)
            {
                token = RandomId(22) + ":APA91b" + RandomId(134);
                Directory.CreateDirectory(AndroidSystem.DataDirectory);
                File.WriteAllText(TokenFile(), token);
                return token;
            }
        }

        static string TokenFile() => Path.Combine(AndroidSystem.DataDirectory, "fcm-token");

        static string RandomId(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
            var id = new char[length];
            for (int i = 0; i < length; i++)
                id[i] = chars[RandomNumberGenerator.GetInt32(chars.Length)];
            return new string(id);
        }
    }

    public class FirebaseInstanceIdService : Service
    {
        /// <summary>Called on a worker thread when the token changes.</summary>
        public virtual void OnTokenRefresh() { }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        /// <summary>Called on a worker thread for data messages, and for notification messages
        /// while the app is in front.</summary>
        public virtual void OnMessageReceived(RemoteMessage message) { }

        public virtual void OnNewToken(string token) { }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        /// <summary>A message as FCM hands it to the phone: a data payload and/or a notification
        /// part (title, body).</summary>
        public RemoteMessage(IDictionary<string, string> data = null, string title = null, string body = null, string messageId = null, string from = null)
        {
            Data = new Dictionary<string, string>(data ?? new Dictionary<string, string>());
            if (title != null || body != null)
                notification = new Notification(title, body);
            MessageId = messageId ?? "0:" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "%" + Guid.NewGuid().ToString("N").Substring(0, 16);
            From = from;
        }

        public IDictionary<string, string> Data { get; }
        public string MessageId { get; }
        public string From { get; }

        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }
            public string Body { get; }
        }
    }
}
