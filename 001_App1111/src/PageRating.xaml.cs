/*
 * Shows a message's title and description next to a star rating control and sends the chosen
 * rating for that message. The submit handler reads the star value and shows a loading mask. It
 * then runs DataController.SubmitRating in the background with the message Id, the rating and
 * IdPt. Back on the main thread, it maps the returned code to an alert and pops to the root page.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using LaavorRatingSwap;
using App1111.Controllers;
using App1111.Helpers;
using App1111.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App1111
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageRating : ContentPage
    {
        /// <summary>
        /// Its Id and IdPt are sent with the rating, so they decide which message and which record
        /// the rating applies to.
        /// </summary>
        readonly MessageInfo _messageInfoMain;
        public PageRating(MessageInfo messageInfo)
        {
            _messageInfoMain = messageInfo;
            InitializeComponent();
            Title = "Veuillez évaluer votre PT";
            RatingLabel.Text = "Comment évaluez-vous votre expérience?";
            MsgTitle.Text = messageInfo.Title;
            Description.Text = messageInfo.Description;
            ButtonSubmit.BackgroundColor = StyleResource.GalneTecGreenColor;
            ButtonSubmit.TextColor = StyleResource.ButtonTextColor;
            ButtonSubmit.Clicked += OnSendButtonClicked;
        }

        void OnSendButtonClicked(object sender, EventArgs e)
        {
            // The value is read before the background task starts, so later taps on the stars
            // don't change what is sent.
            var ratingValue = Stars.Value;
            // "0" is kept if SubmitRating never assigns a result, and this leads to the default
            // error alert.
            string res = "0";

            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.ShowLoading("Chargement ...", MaskType.Black);
            });

            // ContinueWith runs once the background task has finished or faulted, so res is read
            // only after the assignment has either happened or failed.
            Task.Run(async () => {
                res = await DataController.SubmitRating(_messageInfoMain.Id.ToString(),
                     ratingValue.ToString(), _messageInfoMain.IdPt.ToString());
            }).ContinueWith(result => {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // "2" means the rating was accepted and "1" means it already existed. Any
                    // other value, "0" included, gives the error alert. Each case hides the
                    // loading mask first.
                    switch (res)
                    {
                        case "2":
                            {
                                UserDialogs.Instance.HideLoading();
                                UserDialogs.Instance.Alert("Merci");
                                break;
                            }
                        case "1":
                            {
                                UserDialogs.Instance.HideLoading();
                                UserDialogs.Instance.Alert("Pt déjà noté");
                                break;
                            }
                        default:
                            {
                                UserDialogs.Instance.HideLoading();
                                UserDialogs.Instance.Alert("Impossible d'appliquer la note, veuillez réessayer plus tard");
                                break;
                            }
                    }
                    // The alert isn't awaited, so every result code returns to the navigation root
                    // right after the alert appears.
                    await Navigation.PopToRootAsync();
                });
            });
        }

        void RatingImage_OnSelect(object sender, EventArgs e)
        {
            var valueStar = Stars.Value;
            var index = Stars.IndexSelected;
        }
    }
}
