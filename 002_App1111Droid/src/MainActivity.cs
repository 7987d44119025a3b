/*
 * Starts the Android app. OnCreate first initialises Xamarin.Forms, then the dialogs library, then
 * push messaging, then the notification channel, and only then loads the shared App. The order
 * matters because App and its pages rely on these services being ready. The channel is created
 * only on Android 8 and later, where notifications need one.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Plugin.FirebasePushNotification;
using Xamarin.Forms.Platform.Android;

namespace App1111.Droid
{
    /// <summary>
    /// The app's start: Xamarin.Forms, the dialogs and push messages, the notification channel, then
    /// the shared App.
    /// </summary>
    [Activity(Label = "App1111", Icon = "@drawable/logo175", Theme = "@style/Theme.AppCompat.Light.NoActionBar",
        MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Internal static so other classes of the Android project can post notifications to the
        /// same channel.
        /// </summary>
        internal static readonly string ChannelId = "app1111_messages";
        internal static readonly int NotificationId = 100;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Must run before LoadApplication, which builds Forms pages.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // Gives the dialogs library this activity, which the shared pages' loading and alert
            // calls need.
            UserDialogs.Init(this);
            FirebasePushNotificationManager.Initialize(this, false);
            CreateNotificationChannel();
            LoadApplication(new App());
        }

        /// <summary>
        /// From Android 8 on, MyFirebaseMessagingService's notifications need their channel.
        /// </summary>
        private void CreateNotificationChannel()
        {
            // Before Android 8 (API 26) there are no channels, so nothing is created.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            // Creating a channel that already exists does not duplicate it, so this is repeated on
            // every start.
            var channel = new NotificationChannel(ChannelId, "Messages du club", NotificationImportance.Default);
            ((NotificationManager)GetSystemService(NotificationService)).CreateNotificationChannel(channel);
        }
    }
}
