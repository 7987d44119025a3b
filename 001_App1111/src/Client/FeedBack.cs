/*
 * A page where the user types feedback and submits it. On a tap, a background task checks the text
 * and records the outcome in the Result field. A continuation on the main thread then reads Result
 * and, only when it is true, sends the text through DataController.SubmitRegistration, closes the
 * page and reports success or failure. A loading overlay stays up from the tap until the
 * continuation hides it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using App1111.Controllers;

namespace App1111.Client
{
    public class FeedBack : ContentPage
    {
        private readonly Label _footerTxt;
        private readonly Editor _feedbackText;
        private readonly Button _submitBtn;
        /// <summary>
        /// Every path of the validation task sets this before the continuation reads it.
        /// </summary>
        public bool Result;

        public FeedBack()
        {

            _footerTxt = new Label
            {
                Text = 
                    $"Cher client, vos commentaires utiles sont appréciés et nous aideront à améliorer continuellement les normes de notre établissement et à fournir des meilleurs  services à nos clients.{Environment.NewLine}" +
                    $"Merci.{Environment.NewLine}" + "Équipe de direction",
                Margin = new Thickness(0, 20, 0, 20),
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 14,
                TextColor = Color.Black,

            };

            
            _feedbackText = new Editor()
            {
                HeightRequest = 200,
                Margin = new Thickness(0, 20, 0, 20),
            };

           
            _submitBtn = new Button
            {
                Text = "Proposer",
                TextColor = App1111.Helpers.StyleResource.ButtonTextColor,
                BackgroundColor = App1111.Helpers.StyleResource.ButtonBackColor,
                CornerRadius = 20,
            };


            Title = "Commentaires";
            var stackFeedback = new StackLayout{BackgroundColor = Color.FromHex("e5e4e4"), Padding = new Thickness(10, 10, 10, 10) };
            stackFeedback.Children.Add(_feedbackText);

            var stackFinal = new StackLayout { Padding = new Thickness(10, 10, 10, 10) };
            stackFinal.Children.Add(_footerTxt);
            stackFinal.Children.Add(stackFeedback);
            stackFinal.Children.Add(_submitBtn);
            _submitBtn.Clicked += SubmitBtn_Clicked;
            Result = true;
            Content = new ScrollView() { Content = stackFinal };
        }

        private void SubmitBtn_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.ShowLoading("Chargement ...", MaskType.Black);
            });
            Task.Run(() =>
                    {
                        // Null and empty text are rejected alike, and anything up to 3000
                        // characters passes: 3000 is accepted and 3001 is refused.
                        if (string.IsNullOrEmpty(_feedbackText.Text))
                        {
                            // This alert appears over the loading overlay. The continuation hides
                            // the overlay once it sees Result is false, which leaves the page open
                            // so the text can be edited.
                            UserDialogs.Instance.Alert("Le texte des commentaires ne peut pas être vide");
                            Result = false;
                            return;
                        }
                        else if (_feedbackText.Text.Length > 3000)
                        {
                            UserDialogs.Instance.Alert("Les commentaires ne peuvent pas dépasser 3000 caractères");
                            Result = false;
                            return;
                        }

                        Result = true;
                        return;
                    }).ContinueWith((result) =>
                    {
                        // ContinueWith runs after the validation task ends, and the submission and
                        // navigation are moved to the main thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (Result)
                            {
                                // Success and failure both hide the overlay and pop the page
                                // before the alert, so the message shows on the previous page and
                                // only its text differs.
                                if (await DataController.SubmitRegistration(_feedbackText.Text))
                                {
                                    UserDialogs.Instance.HideLoading();
                                    await Navigation.PopAsync();
                                    UserDialogs.Instance?.Alert("Merci");
                                }
                                else
                                {
                                    UserDialogs.Instance.HideLoading();
                                    await Navigation.PopAsync();
                                    UserDialogs.Instance.Alert("Impossible d'envoyer des commentaires");
                                }
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                            }

                        });

                    });
}
    }
}
