/*
 * Login page: takes a username and password and, when the button is pressed, checks that neither
 * is empty, shows a loading mask and runs DataController.AuthenticateUser on a background task.
 * When that task ends, a continuation moves back to the main thread to hide the mask. On failure
 * it reports wrong credentials. On success it replaces the application's main page with a
 * NavigationPage around a StartMenu for the user's role and stores the user in App.MobUser. The
 * local mobUser is shared between the task and the continuation, so the continuation reads
 * whatever the task assigned to it.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using App1111.Controllers;
using App1111.Helpers;
using App1111.Models;
using Xamarin.Forms;

namespace App1111
{
    public class StartPage : ContentPage
    {
        readonly Entry _username;
        readonly Entry _password;
        readonly Label _footerTxt;
        readonly Button _logInBtn;
        readonly Image _banner;
        public string res;

        public StartPage()
        {
            // Both inputs are MyEntry instances with a fixed 45-unit height and a 10-unit gap
            // below.
            _username = new MyEntry
            {
                Placeholder = "Nom d'utilisateur",
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 45,
                Margin = new Thickness(0,0,0,10),
            };
            _password = new MyEntry
            {
                Placeholder = "Mot de passe",
                IsPassword = true,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 45,
                Margin = new Thickness(0, 0, 0, 10),
            };
            _footerTxt = new Label
            {
                Text = "Alimenté par ELVIBEX",
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center
            };

            _logInBtn = new Button
            {
                Text = "S'identifier",
                TextColor = StyleResource.ButtonTextColor,
                BackgroundColor = StyleResource.ButtonBackColor,
                CornerRadius = 20
            };

            _banner = new Image { Aspect = Aspect.AspectFit, Source = "logo175.png", BackgroundColor = Color.Transparent, Margin = new Thickness(0, 50, 0, 50)};

            // Both fields start with empty text, so submitting an untouched form fails the
            // IsNullOrEmpty check and shows the validation alert.
            _password.Text = "";
            _username.Text = "";
            _password.Placeholder = "Mot de passe";
            _username.Placeholder = "Nom d'utilisateur";
            // The only action on the page is wired here. Each click starts its own authentication
            // run.
            _logInBtn.Clicked += LogInBtn_Clicked;
            Title = "S'identifier";
            if (Device.RuntimePlatform == "iOS")
            {
                _banner.Margin = new Thickness(0, 30, 0, 20);
            }

            StackLayout stackLayout = new StackLayout
            {
                BackgroundColor = Color.FromHex("fefefe"),
                Padding = new Thickness(10, 10, 10, 10),
                Children =
                {
                    _banner, _username, _password,_logInBtn, _footerTxt
                }
            };

            // The ScrollView lets the column scroll when it is taller than the screen.
            Content = new ScrollView
            {
                Content = stackLayout
            };
        }

        private void LogInBtn_Clicked(object sender, EventArgs e)
        {
            MobUser mobUser = new MobUser();
            try
            {
                // A null or empty field stops here with an alert. Whitespace-only text passes and
                // is sent to authentication.
                if (string.IsNullOrEmpty(_username.Text) || string.IsNullOrEmpty(_password.Text))
                {
                    UserDialogs.Instance.Alert(Helpers.Helpers.LoginValidation, Helpers.Helpers.NoConStringTitle);
                }
                else
                {
                    // The loading mask is shown on the main thread before the background work
                    // starts.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.ShowLoading("Vérification...", MaskType.Black);
                    });
                    // Authentication runs off the UI thread so the mask stays responsive. The
                    // awaited result overwrites the mobUser local.
                    Task.Run(async () =>
                    {
                        mobUser = await DataController.AuthenticateUser(_username.Text, _password.Text);

                    }).ContinueWith(result =>
                    {
                        // The ContinueWith callback runs on a pool thread, so hiding the mask,
                        // showing alerts and swapping pages are all marshalled back to the main
                        // thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UserDialogs.Instance.HideLoading();
                            if (!mobUser.IsAuthenticated)
                            {
                                UserDialogs.Instance.Alert("Identifiants erronés");
                            }
                            else
                            {
                                UserDialogs.Instance.Alert("Vérifié");

                                // Setting MainPage makes the StartMenu the new root, so StartPage
                                // is no longer on the navigation stack.
                                var navigationPage = new NavigationPage(new StartMenu(mobUser.Role));
                                navigationPage.SetValue(NavigationPage.BarBackgroundColorProperty, StyleResource.StatusBarColor);
                                navigationPage.SetValue(NavigationPage.BarTextColorProperty, Color.White);
                                Application.Current.MainPage = navigationPage;

                                // App.MobUser is assigned only on success, after the main page has
                                // been replaced.
                                App.MobUser = mobUser;
                            }

                        });

                    });

                }

            }
            catch (Exception)
            {

            }
        }
    }
}
