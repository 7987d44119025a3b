/*
 * Shows the signed-in user's QR access code and rebuilds it each time the page appears. The
 * constructor only sets an empty white layout. OnAppearing shows a loading dialog and builds the
 * code text on a pool thread. Then, on the main thread, it replaces the content with a 300 by 300
 * ZXing QR view and hides the dialog.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using App1111.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace App1111.Client
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public class QrCodePage : ContentPage
    {
        private ZXingBarcodeImageView _barcode;

        public QrCodePage()
        {
            Title = "Accès facilité";
            try
            {
                var sl = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White
                };

                Content = sl;

            }
            catch (Exception)
            {
                DisplayAlert("Alerte", "Impossible de charger le code Qr", "D'accord");
            }

        }

        protected override void OnAppearing()
        {
            string text = string.Empty;
            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.ShowLoading("Chargement ...", MaskType.None);
            });
            Task.Run(() =>
            {
                var dt = DateTime.Now;
                int timeStamp = dt.Hour;
                
                int dtReduce = dt.Month + dt.Day;
                // Integer division maps hours 0 to 23 onto slots 0 to 7, so the code changes every
                // three hours.
                int timeRange = timeStamp / 3; // 3 Hours is a one range
                var user = Helpers.Helpers.GetMobUser();

                // With month 3, day 14, hour 16 and user number 42 the parts are 9, 17, 42 and 5,
                // giving "917425".
                text = "9" + dtReduce + user.Number.ToString() + timeRange.ToString();
            }).ContinueWith((result) =>
            {
                // ContinueWith runs only after the Task.Run body has written text, so the captured
                // value is ready here; the view is built on the main thread because it changes
                // Content.
                Device.BeginInvokeOnMainThread(() =>
                {

                    _barcode = new ZXingBarcodeImageView
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        BarcodeValue = text,
                        WidthRequest = 300,
                        HeightRequest = 300,
                        BarcodeFormat = ZXing.BarcodeFormat.QR_CODE
                    };

                    _barcode.BarcodeOptions.Width = 300;
                    _barcode.BarcodeOptions.Height = 300;




                    var sl = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.White
                    };

                    sl.Children.Add(_barcode);
                    Content = sl;
                    UserDialogs.Instance.HideLoading();

                });
            });




        }
    }
}
