/*
 * A background service that receives Firebase Cloud Messaging data messages and turns each one
 * into a local notification. The title and body are read from the message's data payload, and
 * tapping the notification opens MainActivity through a pending intent posted on MainActivity's
 * channel.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Util;
using Android.Support.V4.App;
using Firebase.Messaging;
using App1111.Helpers;

namespace App1111.Droid.Helpers
{
	[Service]
	[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
	public class MyFirebaseMessagingService : FirebaseMessagingService
	{
		const string TAG = "MyFirebaseMsgService";
        public override void OnMessageReceived(RemoteMessage message)
		{
			Log.Debug(TAG, "From: " + message.From);
			// The title and body are read from the data payload keys, not from a notification
			// payload.
			string messageTitle = message.Data["title"];
			string messageBody = message.Data["body"];
			SendNotification(messageBody, messageTitle);
		}

		/// <summary>
		/// Create and show a simple notification containing the received FCM message.
		/// </summary>
		/// <param name="body">FCM message body received.</param>
        void SendNotification(string body, string title)
        {
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            // ClearTop reuses a running MainActivity by closing any activities above it, and
            // OneShot lets the pending intent fire only once.
            var pendingIntent = PendingIntent.GetActivity(this, MainActivity.NotificationId, intent, PendingIntentFlags.OneShot);

            var notificationBuilder = new NotificationCompat.Builder(this, MainActivity.ChannelId)
                .SetSmallIcon(Resource.Drawable.logo_gmindev)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            notificationBuilder.SetSmallIcon(Resource.Drawable.logo_gmindev);

            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(this);
            // The notification id is constant, so each new message replaces the previous
            // notification instead of stacking.
            notificationManager.Notify(MainActivity.NotificationId, notificationBuilder.Build());
		}
	}
}
