/*
 * Builds a read-only page of the user's membership details. The constructor sets up an empty
 * scrolling stack and calls GetMembership. GetMembership fetches the data on a pool thread, then
 * adds one label per field back on the main thread. A black loading mask stays up from the start
 * of the fetch until the last line is added.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using App1111.Controllers;
using App1111.Models;
using Xamarin.Forms;

namespace App1111.Client
{
    /// <summary>
    /// The user's membership: its name, dates, PT sessions left and amount owed.
    /// </summary>
    public class Membership : ContentPage
    {
        private readonly StackLayout _lines;

        public Membership()
        {
            Title = "Infos de l'abonnement";
            BackgroundColor = Color.White;
            _lines = new StackLayout { Padding = new Thickness(20, 30, 20, 10) };
            Content = new ScrollView { Content = _lines };
            GetMembership();
        }

        private void GetMembership()
        {
            // The task replaces this empty model with the fetched one, and the continuation reads
            // whatever it holds when it runs.
            var membership = new MembershipViewModel();
            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.ShowLoading("Chargement ...", MaskType.Black);
            });
            Task.Run(async () =>
            {
                membership = await DataController.GetMembershipInfo().ConfigureAwait(false);
            }).ContinueWith(result =>
            {
                // ContinueWith runs off the main thread, so the new children and HideLoading are
                // handed to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _lines.Children.Add(Line("Abonnement: ", membership.MembershipName));
                    // Dates show day first, zero-padded: the 5th of March shows as 05/03 followed
                    // by the four-digit year.
                    _lines.Children.Add(Line("Date de début: ", membership.StartDate.ToString("dd/MM/yyyy")));
                    _lines.Children.Add(Line("Date de fin: ", membership.EndDate.ToString("dd/MM/yyyy")));
                    _lines.Children.Add(Line("Sessions PT restantes: ", membership.PtLeft.ToString()));
                    // N2 keeps two decimals and adds group separators of the current culture, so
                    // 1234.5 shows as 1,234.50 under an English culture.
                    _lines.Children.Add(Line("Montant dû: ", membership.Debt.ToString("N2")));
                    UserDialogs.Instance.HideLoading();
                });
            });
        }

        /// <summary>
        /// Builds one label that shows the caption in bold followed by the value in normal weight.
        /// </summary>
        private static Label Line(string name, string value)
        {
            var text = new FormattedString();
            text.Spans.Add(new Span { Text = name, FontAttributes = FontAttributes.Bold });
            text.Spans.Add(new Span { Text = value, FontAttributes = FontAttributes.None });
            return new Label { FormattedText = text, TextColor = Color.Black };
        }
    }
}
