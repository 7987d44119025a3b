/*
 * Sets French culture at startup, loads the mobile user and shows a navigation page whose start
 * menu depends on that user's role. Once started, each push token refresh is sent with the device
 * platform to the data controller.
 */
using App1111.Controllers;
using App1111.Helpers;
using App1111.Models;
using Plugin.FirebasePushNotification;
using System;
using System.Globalization;
using System.Threading;
using Xamarin.Forms;

namespace App1111
{
    public partial class App : Application
    {
        public static MobUser MobUser;
        public App()
        {
            InitializeComponent();

            CultureInfo culture = new CultureInfo("fr");
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // Lines above only change the current thread; this default also applies to threads
            // created later.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("fr");
            Current.Properties["currentLanguage"] = "fr";

            MobUser = Helpers.Helpers.GetMobUser();

            // Reads MobUser.Role, so the user must be loaded first.
            MainPage = new NavigationPage(new StartMenu(MobUser.Role))
            {
                BarBackgroundColor = StyleResource.StatusBarColor,
                BarTextColor = StyleResource.BarTextColor,  
                
            };
        }

        protected override void OnStart()
        {
            CrossFirebasePushNotification.Current.OnTokenRefresh += async (s, p) =>
            {
                await DataController.SendRegistrationToken(p.Token, Device.RuntimePlatform);
            };

        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
