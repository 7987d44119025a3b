/*
 * Asks the user to confirm logging out as soon as the page is built, then replaces the app's main
 * page with a start menu. On confirmation it shows a loading indicator and calls
 * DataController.PerformLogout. Success or an exception clears the saved login in "Auth.txt" and
 * resets App.MobUser, while a false result or a cancel keeps the current user. Each branch ends by
 * installing a new NavigationPage around StartMenu with the StyleResource bar colours, so this
 * page is only a brief placeholder.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using App1111.Controllers;
using App1111.Helpers;
using App1111.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App1111
{

    public class Logout : ContentPage
    {

        /// <summary>
        /// The constructor sets an empty layout as content and returns at once, because the
        /// confirmation work is queued to run later on the main thread.
        /// </summary>
        public Logout()
        {
            Title = "Se déconnecter";
            StackLayout layout = new StackLayout();
            layout.BackgroundColor = Color.FromHex("fefefe");
            layout.Padding = new Thickness(10, 10, 10, 10);
            Content = layout;

            Device.BeginInvokeOnMainThread(async () =>
            {
                var config = new ConfirmConfig
                {
                    OkText = "Oui",
                    CancelText = "Annuler",
                    Message = "Êtes-vous sûr de vouloir vous déconnecter?",
                    Title = "Se déconnecter"
                };
                // ConfirmAsync returns true only when "Oui" is chosen; "Annuler" takes the else
                // branch below.
                if (await UserDialogs.Instance.ConfirmAsync(config))
                {
                    try
                    {
                        bool res;
                        // The using block hides the loading indicator when it ends, before any
                        // alert, and also when PerformLogout throws.
                        using (UserDialogs.Instance.Loading("Vous déconnecter"))
                        {
                            // The one-second pause comes before the logout call, so the indicator
                            // stays visible for at least that long.
                            await Task.Delay(TimeSpan.FromSeconds(1));
                            res = await DataController.PerformLogout();
                        }

                        // If the logout call fails, the saved login and App.MobUser are left
                        // unchanged, so the user goes back to the start menu of their role.
                        if (!res)
                        {
                            UserDialogs.Instance.Alert("Quelque chose c'est mal passé. Merci d'essayer plus tard");
                                NavigationPage startMenu = new NavigationPage(new StartMenu(App.MobUser.Role));
                                startMenu.SetValue(NavigationPage.BarBackgroundColorProperty, StyleResource.StatusBarColor);
                                startMenu.SetValue(NavigationPage.BarTextColorProperty, StyleResource.BarTextColor);
                                App.Current.MainPage = startMenu;
                        }
                        else
                        {
                            UserDialogs.Instance.Alert("Terminé");
                            await Task.Delay(TimeSpan.FromSeconds(1));
                            // Writing empty text to "Auth.txt" overwrites the stored login after
                            // the "Terminé" alert and a one-second pause.
                            await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("Auth.txt", "");
                            // A fresh MobUser drops the old role, which is why this start menu is
                            // built without a role argument.
                            App.MobUser = new MobUser();
                                NavigationPage startMenu = new NavigationPage(new StartMenu());
                                startMenu.SetValue(NavigationPage.BarBackgroundColorProperty, StyleResource.StatusBarColor);
                                startMenu.SetValue(NavigationPage.BarTextColorProperty, StyleResource.BarTextColor);
                                App.Current.MainPage = startMenu;
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception from the steps above is handled locally like a successful
                        // logout: the login is cleared and the user reset, with no alert. Here
                        // MainPage is replaced before MobUser is reset.
                        await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("Auth.txt", "");
                            NavigationPage startMenu = new NavigationPage(new StartMenu());
                            startMenu.SetValue(NavigationPage.BarBackgroundColorProperty, StyleResource.StatusBarColor);
                            startMenu.SetValue(NavigationPage.BarTextColorProperty, StyleResource.BarTextColor);
                            App.Current.MainPage = startMenu;
                        App.MobUser = new MobUser();
                    }
                }
                else
                {
                    // A cancel keeps the session and rebuilds the start menu for the current
                    // user's role.
                    NavigationPage startMenu = new NavigationPage(new StartMenu(App.MobUser.Role));
                    startMenu.SetValue(NavigationPage.BarBackgroundColorProperty, StyleResource.StatusBarColor);
                    startMenu.SetValue(NavigationPage.BarTextColorProperty, StyleResource.BarTextColor);
                    App.Current.MainPage = startMenu;
                }
            });
        }
    }
}
