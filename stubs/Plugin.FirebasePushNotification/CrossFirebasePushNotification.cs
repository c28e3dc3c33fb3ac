// Stand-in for the Plugin.FirebasePushNotification package (not served): the phone's push service.
// Registering makes a token and raises OnTokenRefresh; it keeps the subscribed topics and can
// deliver a notification (received, then opened) with the data given.
using System;
using System.Collections.Generic;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification
{
    public class CrossFirebasePushNotification
    {
        public static CrossFirebasePushNotification Current { get; } = new CrossFirebasePushNotification();

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;

        public string Token { get; private set; }

        public ISet<string> Topicos { get; } = new HashSet<string>();

        public void RegisterForPushNotifications()
        {
            // The token is a fresh random value made on the spot, where the real plugin gets it
            // from Firebase Cloud Messaging.
            Token = Guid.NewGuid().ToString("N");
            Console.WriteLine($"[Push] registrado, token {Token}");
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(Token));
        }

        public void Subscribe(string topico)
        {
            // Subscribing only records the topic in Topicos; the real plugin subscribes with
            // Firebase.
            Topicos.Add(topico);
            Console.WriteLine($"[Push] inscrito em {topico}");
        }

        public void Unsubscribe(string topico)
        {
            Topicos.Remove(topico);
            Console.WriteLine($"[Push] desinscrito de {topico}");
        }

        public void Entregar(IDictionary<string, object> dados)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(dados));
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(dados));
        }
    }
}

namespace Plugin.FirebasePushNotification.Abstractions
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : FirebasePushNotificationDataEventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data) : base(data)
        {
        }
    }
}
