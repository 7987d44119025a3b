/*
 * Lists the user's messages, or a "no notification" label when there are none. The constructor
 * builds the list with a Title/Description text cell, then loads the messages on a pool thread and
 * binds them on the main thread. Tapping a message clears the selection. Only a message with a
 * non-zero IdPt pushes PageRating for it; any other tap does nothing more.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using App1111.Controllers;
using App1111.Models;
using Xamarin.Forms;

namespace App1111.Client
{
    /// <summary>
    /// The user's messages. A message about a PT session opens its rating page.
    /// </summary>
    public class Notifications : ContentPage
    {
        private readonly ListView _messageList;
        private readonly Label _noMessage;
        /// <summary>
        /// Starts empty and is replaced by the fetched list, which the list view then uses directly
        /// as its ItemsSource.
        /// </summary>
        private List<MessageInfo> _lstMessages = new List<MessageInfo>();

        public Notifications()
        {
            Title = "Notifications";
            _noMessage = new Label
            {
                Text = "Aucune notification",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            // Each cell binds its main text to MessageInfo.Title and its detail line to
            // MessageInfo.Description.
            var template = new DataTemplate(typeof(TextCell));
            template.SetBinding(TextCell.TextProperty, "Title");
            template.SetBinding(TextCell.DetailProperty, "Description");
            _messageList = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = template,
                SeparatorColor = Color.FromHex("#ddd")
            };
            _messageList.ItemSelected += MessageList_ItemSelected;
            Content = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Children = { _noMessage, _messageList }
            };
            LoadMessages();
        }

        private void LoadMessages()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.ShowLoading("Chargement ...", MaskType.Black);
            });
            Task.Run(async () =>
            {
                // ConfigureAwait(false) lets the rest of the task run off the main thread; the UI
                // work is posted separately in the continuation.
                _lstMessages = await DataController.GetUserMessages().ConfigureAwait(false);
            }).ContinueWith(result =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _messageList.ItemsSource = _lstMessages;
                    // Exactly one of the list and the empty label is visible: with 0 messages only
                    // the label shows, with 1 or more only the list.
                    _messageList.IsVisible = _lstMessages.Count > 0;
                    _noMessage.IsVisible = _lstMessages.Count == 0;
                    UserDialogs.Instance.HideLoading();
                });
            });
        }

        /// <summary>
        /// async void because it is an event handler, so an exception from PushAsync is not
        /// returned to any caller.
        /// </summary>
        private async void MessageList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var message = e.SelectedItem as MessageInfo;
            if (message == null)
            {
                // A null selection also comes from the reset below, which raises ItemSelected
                // again; this return ends that second call.
                return;
            }

            // Clearing the selection lets the same message be tapped again later.
            _messageList.SelectedItem = null;
            if (message.IdPt != 0)
            {
                await Navigation.PushAsync(new PageRating(message));
            }
        }
    }
}
