/*
 * A page listing the classes of one location, used as a tab of IntermediateTabPage. Each row is a
 * ClassRowView bound to one item, and tapping a row opens NortaLinPage for that class.
 */
using System;
using System.Collections;
using Xamarin.Forms;
using App1111.Models;

namespace App1111.Client
{
    internal class ListClasses : ContentPage
    {
        public Label NoRes;
        public ListView lstClassView;
        private readonly Label _lblFooter;

        /// <summary>
        /// Takes an ICollection so that its Count can be read for the empty check. The items must
        /// be SqlAppointment for the tap handler's cast to work.
        /// </summary>
        public ListClasses(ICollection lstEventsDay, string title)
        {
            NoRes = new Label
            {
                Text = "Pas de cours disponibles pour le moment",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof (Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            // The header gets its own label, as a view can have only one parent.
            _lblFooter = new Label {HorizontalOptions = LayoutOptions.Center};
            Title = title;

            lstClassView = new ListView
            {
                Header = new Label {HorizontalOptions = LayoutOptions.Center},
                ItemTemplate = new DataTemplate(typeof(ClassRowView)),
                SeparatorColor = Color.FromHex("#ddd"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Footer = _lblFooter,
                RowHeight = 70,
                HasUnevenRows = true
            };
            if (Device.RuntimePlatform == "Android")
            {
                lstClassView.RowHeight = 50;
                lstClassView.HasUnevenRows = true;
            }

            lstClassView.ItemsSource = lstEventsDay;

            if (lstEventsDay.Count == 0)
            {
               
                NoRes.IsVisible = true;
                lstClassView.IsVisible = false;
            }
            else
            {
                lstClassView.IsVisible = true;
                NoRes.IsVisible = false;
            }
            var stackList = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            stackList.Children.Add(lstClassView);
            lstClassView.ItemSelected += listView_ItemSelected;
            Content = lstClassView;
        }
        /// <summary>
        /// Opens the details page for the tapped class, then clears the selection so the same row
        /// can be tapped again. The event raised by that clearing arrives with a null item, which
        /// the check skips.
        /// </summary>
        async void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem != null)
                {
                    // The cast throws for an item that is not a SqlAppointment, and the catch
                    // below writes the exception to the console and rethrows it.
                    var page = new NortaLinPage((SqlAppointment)e.SelectedItem);

                    await Navigation.PushAsync(page, true);
                    ((ListView)sender).SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

    }
}
