/*
 * Builds a page that books one private session of the type passed in on a fixed calendar date. The
 * user sets a start and end time, asks for trainers free in that window, then picks a client and a
 * trainer and submits. The role in App.MobUser shapes the flow: a client books for itself and sees
 * no client list, and a trainer books as itself and sees no trainer list. Lists load on background
 * tasks whose continuations update the controls on the main thread. The handlers share state
 * through _clientId, _trainerId and _isValid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using App1111.Admin;
using App1111.Controllers;
using App1111.Helpers;
using App1111.Models;
using Xamarin.Forms;

namespace App1111.Trainer
{
    /// <summary>
    /// Holds every control as a field so the event handlers below can show, hide and refill them;
    /// the layout itself is assembled once in the constructor.
    /// </summary>
    public class PtAddPage: ContentPage
    {
        private readonly Label _startLabel = new Label { Text = "De", HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center, Margin = new Thickness (12, 0, 0, 0) };
        private readonly Label _endLabel = new Label { Text = "Jusqu'à", HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(12, 0, 0, 0) };
        private readonly Label _selectClient = new Label {Text = "Sélectionnez un client",HorizontalOptions = LayoutOptions.StartAndExpand};
        private readonly Button _sbmtBtn = new Button {Text = "Programmer une session PT",BackgroundColor = StyleResource.GalneTecGreenColor,TextColor = StyleResource.ButtonTextColor,CornerRadius = 20};
        private readonly Button _checkTrainerButton = new Button{Text = "Vérifier les formateurs disponibles",BackgroundColor = StyleResource.GalneTecGreenColor,TextColor =StyleResource.ButtonTextColor,HorizontalOptions = LayoutOptions.FillAndExpand,CornerRadius = 20};
        private readonly Label _lblFooter = new Label {IsVisible = false, FontSize = 16, HorizontalOptions = LayoutOptions.Center};
        private readonly Label ClientTitleLabel = new Label {Text = "Clients disponibles",FontSize = 18,TextColor = Color.Black,HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness(0, 0, 0,0),BackgroundColor = Color.FromHex("e3e2e2"),FontFamily = "HelveticaNeue-Medium" };
        private readonly ListView _clientList = new ListView { HasUnevenRows = true, ItemTemplate = new DataTemplate(typeof(ClientRowView)), SeparatorColor = Color.Black};
        private readonly Label TrainerTitleLabel = new Label {Text = "Formateurs disponibles", FontSize = 18,TextColor = Color.Black, HorizontalOptions = LayoutOptions.FillAndExpand,VerticalOptions = LayoutOptions.StartAndExpand,Margin = new Thickness(0, 0, 0, 0),BackgroundColor = Color.FromHex("e3e2e2"),FontFamily = "HelveticaNeue-Medium"};
        private readonly ListView _trainerList= new ListView { HasUnevenRows = true, ItemTemplate = new DataTemplate(typeof(TrainerRowView))  ,SeparatorColor = Color.Black};

        /// <summary>
        /// Client to book for: set by tapping a row in the client list, or from the user's own id
        /// at submit time when the role is client.
        /// </summary>
        private string _clientId;
        /// <summary>
        /// Trainer to book with: set by tapping a trainer row, or fixed to the user's own id for
        /// the trainer role. For other roles it is cleared whenever a time picker changes, so a
        /// trainer found for an earlier time window is not kept.
        /// </summary>
        private string _trainerId;
        /// <summary>
        /// Full client list fetched by LoadClientList; the search filter always works from this
        /// list, so typing before the fetch ends filters an empty list.
        /// </summary>
        private List<Client2> _lstClient = new List<Client2>();
        private List<TrainerUser> _lstTrainers=new List<TrainerUser>();
        /// <summary>
        /// Result of the latest non-blank search, bound as the client list's source while a search
        /// term is present.
        /// </summary>
        private List<Client2> _filterdLstClient;
        private readonly SearchBar _searchBar;
        private readonly ListView _listView =new ListView();
        private readonly Label _noRes = new Label
        {
            Text = "Aucun client disponible",
            IsVisible = false,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };

        private readonly Label _noResTrainer = new Label
        {
            Text = "Pas de formateur disponible",
            IsVisible = false,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Margin=15
        };

        private readonly TimePicker _startTime;
        private readonly TimePicker _endTime;
        /// <summary>
        /// Written by both time checks; when it is false in BookBtn_clicked, the client check and
        /// the submission are skipped.
        /// </summary>
        private bool _isValid;
        /// <summary>
        /// Calendar day as text; every time check appends a picker time to it and parses the result
        /// with dd/MM/yyyy HH:mm:ss, so it must be in dd/MM/yyyy form or ParseExact throws
        /// FormatException.
        /// </summary>
        private readonly string _calDate;
        /// <summary>
        /// Session kind, passed through to DataController.AddPtSchedule and used to choose the
        /// submit button text.
        /// </summary>
        private readonly string _typePt;

        /// <summary>
        /// Wires every handler before the role checks and stacks the controls in the order the user
        /// works through them: time range, trainer check button, search, clients, trainers, submit.
        /// </summary>
        public PtAddPage(string date, string type)
        {
            _listView.Footer = _lblFooter;
            _calDate = date;
            _typePt = type;
            _searchBar = new SearchBar
            {
                Placeholder = "Nom du client",
                HeightRequest = 40
            };

            _searchBar.TextChanged += Entry_TextChanged; 

            // Both pickers start at 17:00, so start equals end and both time checks reject the
            // range until at least one picker is moved.
            _startTime = new TimePicker
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Time = new TimeSpan(17, 0, 0)
            };

            _endTime = new TimePicker
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Time = new TimeSpan(17, 0, 0)
            };

            var start = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {_startLabel,_startTime}
            };
            Title = "Ajouter une formation privée";


            var end = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { _endLabel, _endTime }
            };

            _clientList.ItemSelected += listView_ItemSelected;
            _trainerList.ItemSelected += TrainerListOnItemSelected;
            _sbmtBtn.Clicked += BookBtn_clicked;
            _checkTrainerButton.Clicked += CheckTrainerButtonOnClicked;

            // Both pickers share one handler, so changing either end of the range discards a
            // trainer list fetched for the previous range.
            _startTime.PropertyChanged += StartTimeOnPropertyChanged;
            _endTime.PropertyChanged += StartTimeOnPropertyChanged;
            var rtStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    start,
                    end
                }
            };

            var ttStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { _checkTrainerButton}
            };


            // Compared case-insensitively, so "FA" and "fa" both match; any other value keeps the
            // default button text, and a null type throws here.
            if (type.ToLower() == "fa")
            {
                _sbmtBtn.Text = "ajouter la session FA";
            }
            if (type.ToLower()== "pt")
            {
                _sbmtBtn.Text = "ajouter la session PT";
            }

            // Role strings are compared exactly, so a role in any other case or spelling keeps
            // both lists visible.
            if (App.MobUser.Role=="client")
            {
                _searchBar.IsVisible = false;
                _clientList.IsVisible = false;
                ClientTitleLabel.IsVisible = false;
                _clientList.IsVisible = false;
            }

            // A trainer always books for itself, so the trainer id is fixed here and the time
            // handler never clears it.
            if (App.MobUser.Role == "trainer")
            {
                TrainerTitleLabel.IsVisible = false;
                _trainerList.IsVisible = false;
                _trainerId = App.MobUser.UserId;
                _noResTrainer.IsVisible = false;
            }

            var sl = new StackLayout
            {
                Padding = new Thickness(10,10,10,20),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children ={
                    rtStack,
                    ttStack,
                    _searchBar,
                    ClientTitleLabel,
                    _clientList,
                    _noRes,
                    TrainerTitleLabel,
                    _trainerList,
                    _noResTrainer,
                    _sbmtBtn
                }
            };

            Content = sl;
        }

        /// <summary>
        /// A null selection arrives when the selection is cleared in code, as the time handler
        /// does, so it is ignored instead of cast.
        /// </summary>
        private void TrainerListOnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            var c = (TrainerUser)e.SelectedItem;
            _trainerId = c.Id;
            _selectClient.BackgroundColor = StyleResource.GalneTecGreenColor;
        }

        /// <summary>
        /// Validates the time range the same way the submit button does before asking the server
        /// for trainers.
        /// </summary>
        private void CheckTrainerButtonOnClicked(object sender, EventArgs e)
        {
            // TimeSpan prints as hh:mm:ss, so a picker time of 17:30 gives "<date> 17:30:00",
            // which fits the pattern; both times share one date, so a range cannot run past
            // midnight.
            var startDateTime = DateTime.ParseExact(_calDate + " " + _startTime.Time, "dd/MM/yyyy HH:mm:ss",
                CultureInfo.InvariantCulture);

            var endDateTime = DateTime.ParseExact(_calDate + " " + _endTime.Time, "dd/MM/yyyy HH:mm:ss",
                CultureInfo.InvariantCulture);


            int comparisonResult = DateTime.Compare(startDateTime, endDateTime);
            _isValid = true;
            // A result of zero or more means the end is equal to or before the start; for example
            // 18:00 to 17:00, or 17:00 to 17:00, is rejected and no request is made.
            if (comparisonResult >= 0)
            {
                _isValid = false;
                UserDialogs.Instance.Alert("Veuillez ajuster les paramètres d'heure");
                return;
            }

            LoadTrainersList();

        }

        /// <summary>
        /// PropertyChanged fires for every picker property, so only Time changes count. For roles
        /// other than trainer, the chosen trainer, the list source and the selection are dropped,
        /// and the 'no trainer' label shows until the user checks again.
        /// </summary>
        private void StartTimeOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ((_startTime != null)&(_endTime!=null))
            {
                if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                {
                    if (App.MobUser.Role!="trainer")
                    {
                        _trainerId = null;
                        _trainerList.SelectedItem = null;
                        _trainerList.ItemsSource = null;
                        _trainerList.IsVisible = false;
                        _noResTrainer.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs each time the page comes into view; it clears the visible selection while _clientId
        /// keeps its value. LoadClientList fetches only when no source is bound yet.
        /// </summary>
        protected override void OnAppearing()
        {
            if (App.MobUser.Role == "client") return;
            _clientList.SelectedItem = null;
            LoadClientList();
        }
        
        /// <summary>
        /// Checks run in a fixed order: trainer first, which returns at once, then the time range,
        /// then the client. Each failed check sets _isValid false, so at most one of the last two
        /// alerts is shown.
        /// </summary>
        private void BookBtn_clicked (object sender, EventArgs e)
        {
            try
            {
                // For the client role, the client id comes from the logged-in user instead of the
                // hidden list.
                if (App.MobUser.Role == "client")
                {
                    _clientId = App.MobUser.UserId;
                }

                if (string.IsNullOrEmpty(_trainerId))
                {
                    UserDialogs.Instance.Alert("Le formateur doit d'abord être sélectionné");
                    return;
                }

                string status="";

                var startDateTime = DateTime.ParseExact(_calDate + " " + _startTime.Time, "dd/MM/yyyy HH:mm:ss",
                    CultureInfo.InvariantCulture);

                var endDateTime = DateTime.ParseExact(_calDate + " " + _endTime.Time, "dd/MM/yyyy HH:mm:ss",
                    CultureInfo.InvariantCulture);

             

                int comparisonResult = DateTime.Compare(startDateTime, endDateTime);
                _isValid = true;
                if (comparisonResult >= 0)
                {
                    _isValid = false;
                    UserDialogs.Instance.Alert("Veuillez ajuster les paramètres d'heure");
                }

                if (string.IsNullOrWhiteSpace(_clientId)&(_isValid))
                {
                    _isValid = false;
                    UserDialogs.Instance.Alert("Veuillez sélectionner un client");
                }

                if (_isValid)
                {
                    // Dates are sent as text in the same dd/MM/yyyy HH:mm:ss form they were parsed
                    // from, and the status is the upper-cased word.
                    PtSchedule pts = new PtSchedule
                    {
                        StartDate = startDateTime.ToString("dd/MM/yyyy HH:mm:ss"),
                        EndDate = endDateTime.ToString("dd/MM/yyyy HH:mm:ss"),
                        ClientID = _clientId,
                        Status = "programmé".ToUpper(),
                        TrainerID = _trainerId
                    };


                    // The loading dialog is raised on the main thread, and the request runs on a
                    // pool thread so the page keeps responding.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.ShowLoading("mise à jour....", MaskType.Black);
                    });

                    Task.Run(async () =>
                        {
                            // status is captured by both lambdas; it is only written here and read
                            // in the continuation, which runs after this task finishes. A null
                            // result, like a failed call, shows the generic failure.
                            status = await DataController.AddPtSchedule(pts, _typePt) ?? "";
                        })
                        .ContinueWith(result2 =>
                        {
                            // ContinueWith runs on a pool thread, so all dialog and navigation
                            // calls are sent back to the main thread.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                UserDialogs.Instance.HideLoading();

                                // The status is lower-cased first, so "TRUE" and "true" both count
                                // as success. Success pops only this page. Every other outcome,
                                // known code or not, shows a message, waits one second and returns
                                // to the root page.
                                if (status.ToLower()== "true")
                                {
                                    UserDialogs.Instance.Alert("Terminé");
                                    await Task.Delay(TimeSpan.FromSeconds(1));
                                    await Application.Current.MainPage.Navigation.PopAsync();

                                }
                                else if (status.ToLower()== "nopt")
                                {
                                    UserDialogs.Instance.Alert("Aucun pt restant dans votre solde");
                                    await Task.Delay(TimeSpan.FromSeconds(1));
                                    await Application.Current.MainPage.Navigation.PopToRootAsync();

                                }
                                else if (status.ToLower() == "debt" )
                                {
                                    UserDialogs.Instance.Alert("Vous ne pouvez pas réserver une session pt. Un paiement en attente doit être réglé");
                                    await Task.Delay(TimeSpan.FromSeconds(1));
                                    await Application.Current.MainPage.Navigation.PopToRootAsync();
                                }
                                else if (status.ToLower() == "exp")
                                {
                                    UserDialogs.Instance.Alert("Vous ne pouvez pas réserver de session car votre abonnement est expiré");
                                    await Task.Delay(TimeSpan.FromSeconds(1));
                                    await Application.Current.MainPage.Navigation.PopToRootAsync();
                                }
                                else
                                {
                                    UserDialogs.Instance.Alert("Impossible de terminer l'action");
                                    await Task.Delay(TimeSpan.FromSeconds(1));
                                    await Application.Current.MainPage.Navigation.PopToRootAsync();
                                }

                            });
                        });
                }
            }
            catch (Exception )
            {
                // Any exception from parsing or building the request lands here; it only marks the
                // state invalid and shows no alert.
                _isValid = false;
            }
                
        }

        /// <summary>
        /// Reads the search bar text and applies the filter on the main thread.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            var keyWord = _searchBar.Text;
            
            Device.BeginInvokeOnMainThread(() =>
            {              
                // Null, empty or blank text takes the branch that restores the full list.
                if (!string.IsNullOrWhiteSpace(keyWord))
                {
                    // Matching is a case-insensitive substring test on trimmed text: a keyword of
                    // " Ro " becomes "ro" and keeps every client whose full name contains "ro" in
                    // any case.
                    _filterdLstClient = _lstClient.Where(c => c.FullName.ToLower().Trim().Contains(keyWord.ToLower().Trim())).ToList();
                    _clientList.IsVisible = true;
                    _noRes.IsVisible = false;
                    // When nothing matches, the list is hidden and the 'no client' label shown;
                    // the empty result is still bound as the source.
                    if (_filterdLstClient.Count == 0)
                    {
                        _clientList.IsVisible = false;
                        _noRes.IsVisible = true;
                    }

                    _clientList.ItemsSource = _filterdLstClient;
                }
                else
                {
                    // Blank or whitespace text restores the full list and shows it again.
                    _clientList.ItemsSource = _lstClient;
                    _clientList.IsVisible = true;
                    _noRes.IsVisible = false;
                }
            });
          
        }

        /// <summary>
        /// A null selection comes from the clearing in OnAppearing, so it is ignored and the
        /// previous _clientId is kept.
        /// </summary>
        private void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            var c = (Client2) e.SelectedItem;
            _clientId = c.ClientID;
            _selectClient.BackgroundColor = StyleResource.GalneTecGreenColor;
            
        }

        /// <summary>
        /// Fetches only while no source is bound. An empty result never binds a source, so each
        /// later appearance of the page tries the fetch again.
        /// </summary>
        private void LoadClientList()
        {
            try
            {
                if (_clientList.ItemsSource == null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.ShowLoading("Obtenir des clients...", MaskType.Black);
                    });

                    Task.Run(async () =>
                    {
                        _lstClient = await DataController.GetClients() ?? new List<Client2>();
                       
                    }).ContinueWith(result =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // A null from GetClients was replaced by an empty list above, so
                            // _lstClient is never null here.
                            if (_lstClient.Count != 0)
                            {
                                _clientList.ItemsSource = _lstClient;
                                _noRes.IsVisible = false;
                                _clientList.IsVisible = true;
                            }
                            else
                            {
                                _clientList.IsVisible = false;
                                _noRes.IsVisible = true;
                            }

                            UserDialogs.Instance.HideLoading();
                        });
                    });
                }
            }
            catch (Exception )
            {
                // ignored
            }
        }

        /// <summary>
        /// Parses the range again inside the task, sends it as dd/MM/yyyy HH:mm:ss strings, and
        /// then shows either the trainer list or the 'no trainer' label. If the task faults, the
        /// continuation still runs and shows whatever _lstTrainers held before, which is an empty
        /// list at first.
        /// </summary>
        private void LoadTrainersList()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.ShowLoading("Vérification des formateurs disponibles...", MaskType.Black);
            });

            Task.Run(async () =>
                {
                    var startDateTime = DateTime.ParseExact(_calDate + " " + _startTime.Time, "dd/MM/yyyy HH:mm:ss",
                        CultureInfo.InvariantCulture);

                    var endDateTime = DateTime.ParseExact(_calDate + " " + _endTime.Time, "dd/MM/yyyy HH:mm:ss",
                        CultureInfo.InvariantCulture);

                   var startTStr = startDateTime.ToString("dd/MM/yyyy HH:mm:ss");
                   var endTStr = endDateTime.ToString("dd/MM/yyyy HH:mm:ss");
                    _lstTrainers = await DataController.GetAvailableTrainers(startTStr, endTStr);
                })
                .ContinueWith(result =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A non-empty list is bound and shown; an empty one hides the list, so no
                        // trainer from an earlier range stays visible.
                        if (_lstTrainers.Count > 0)
                        {
                            _trainerList.ItemsSource = _lstTrainers;
                            _noResTrainer.IsVisible = false;
                            _trainerList.IsVisible = true;
                        }
                        else
                        {
                            _trainerList.IsVisible = false;
                            _noResTrainer.IsVisible = true;
                        }


                        // The loading dialog is hidden only after the controls are updated, in
                        // both branches.
                        UserDialogs.Instance.HideLoading();
                    });
                });
        }
    }
}
