// Stand-in for Plugin.FirebasePushNotification: Firebase is a Google service that cannot be had
// here. It hands each subscriber of OnTokenRefresh one newly made token, as Firebase does when an
// app first starts.
using System;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

    public class FirebasePushNotificationManager
    {
        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh
        {
            add { value(this, new FirebasePushNotificationTokenEventArgs(Guid.NewGuid().ToString("N"))); }
            remove { }
        }
    }

    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }
}
