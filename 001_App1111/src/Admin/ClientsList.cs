/*
 * Shows a page of clients with a search bar that filters them by name. The constructor builds the
 * layout, hooks up the handlers and then calls LoadClientList. That method queues an async fetch
 * on the main thread behind a loading dialog and stores the result in _lstClient. Each change to
 * the search text builds a new _filteredlstClient from _lstClient and swaps it into the ListView.
 * Short search terms bring back the full list. Tapped rows are deselected at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using App1111.Controllers;
using App1111.Models;
using Xamarin.Forms;

namespace App1111.Admin
{
    public class ClientsList : ContentPage
    {
        public Label noRes;
        /// <summary>
        /// This label is static, so every ClientsList shares the one footer label that the static
        /// constructor creates. It starts hidden.
        /// </summary>
        static Label lblFooter;

        /// <summary>
        /// Holds the full list of fetched clients. LoadClientList replaces this whole list when the
        /// fetch completes.
        /// </summary>
        private List<Client2> _lstClient;
        private List<Client2> _filteredlstClient;

        private readonly SearchBar _searchBar;
        public ListView clientList;

        static ClientsList()
        {
            lblFooter = new Label
            {
                IsVisible = false,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center
            };
        }

        public ClientsList()
        {
            noRes = new Label
            {
                Text = "Aucun client disponible",
                IsVisible = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 14
            };

            // Starting with an empty list means a search typed before loading ends loops over
            // nothing instead of hitting a null list.
            _lstClient = new List<Client2>();

            clientList = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(typeof(ClientRowView)),
                SeparatorColor = Color.Black,
                Footer = lblFooter

            };
            _searchBar = new SearchBar
            {
                Placeholder = "Entrez le terme de recherche",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40

            };

            _searchBar.TextChanged += Entry_TextChanged;
            // The handler clears the selection, so tapping a row leaves no lasting highlight.
            clientList.ItemSelected += listView_ItemSelected;
            Title = "Gestion des clients";
            clientList.SelectedItem = null;

            var relativestack = new StackLayout
            {
                Padding = new Thickness(10, 10, 0, 10),
                Children = { _searchBar, clientList, noRes }
            };

            Content = relativestack;
            // This call only queues the load on the main thread. The constructor returns before
            // any clients arrive.
            LoadClientList();
        }

        private void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            ((ListView)sender).SelectedItem = null;
        }
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The text is read now, before the work is posted, so the filter uses the text as it
            // was when this event fired.
            var keyWord = _searchBar.Text;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The trimmed term must be longer than three characters. "abcd" filters the
                    // list, while "abc" or an empty box restores the full list.
                    if (!string.IsNullOrEmpty(keyWord) && keyWord?.Trim().Length > 3)
                    {
                        _filteredlstClient = new List<Client2>();
                        foreach (Client2 listClient in _lstClient)
                        {
                            // The match ignores case and looks for a substring of the trimmed
                            // FullName. For example, " DUPO " matches "Jean Dupont".
                            if (listClient.FullName.ToLower().Trim().Contains(keyWord.ToLower().Trim()))
                            {
                                _filteredlstClient.Add(listClient);

                            }

                        }
                        // Each search makes a new list, so _lstClient stays untouched and can be
                        // restored as a whole.
                        clientList.ItemsSource = _filteredlstClient;
                    }
                    else
                    {
                        clientList.ItemsSource = _lstClient;
                    }
                });
        }

        public void LoadClientList()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The using block disposes the loading dialog when the block ends, including when
                // the fetch throws.
                using (UserDialogs.Instance.Loading("Obtenir des clients...", null, null, true))
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));

                    // A search typed while this await is pending filters the old _lstClient,
                    // because the list is only replaced here.
                    _lstClient = await DataController.GetClients();

                    if (_lstClient.Count != 0)
                    {
                        clientList.ItemsSource = _lstClient;
                        noRes.IsVisible = false;
                        _searchBar.IsEnabled = true;
                    }
                    else
                    {
                        // With no clients, the list is hidden, the "Aucun client disponible" label
                        // is shown and the search bar is disabled.
                        clientList.IsVisible = false;
                        noRes.IsVisible = true;
                        _searchBar.IsEnabled = false;
                    }
                }
            });
        }
    }
}
