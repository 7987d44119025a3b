/*
 * Shows PT sessions on a calendar that starts at the first day of the current month. Each time the
 * page appears, FillCalendar reloads the events. Once the first load has finished, tapping a day
 * runs LoadDay, which fetches that day's sessions, shows them or an empty label, and reveals an
 * add button. The add button asks for PT or FA and pushes PtAddPage. Tapping a session lets only
 * the trainer, administrator and sales executive roles mark it done or cancelled; the page then
 * reloads the calendar and the remembered day.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using App1111.Admin;
using App1111.Controllers;
using App1111.Helpers;
using App1111.Models;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace App1111.Trainer
{
    /// <summary>
    /// The user's PT sessions on a calendar. A tapped day lists its sessions and offers to add one;
    /// trainers and staff mark a session done or cancelled by tapping it.
    /// </summary>
    public class PtSchedulePage : ContentPage
    {
        private readonly RadCalendar _calendar;
        private readonly ListView _sessionList;
        private readonly Label _noSession;
        private readonly Button _addBtn;
        /// <summary>
        /// Stays false until the first FillCalendar finishes, so days tapped before the events
        /// arrive are ignored.
        /// </summary>
        private bool _allowDayClick;
        /// <summary>
        /// Holds the last tapped day. It stays null until the first tap; after that, every
        /// FillCalendar reloads this day's list too.
        /// </summary>
        private DateTime? _day;
        private List<Appointment> _lstAppointments = new List<Appointment>();
        private List<SqlAppointment> _lstPtDay = new List<SqlAppointment>();

        public PtSchedulePage()
        {
            var today = DateTime.Now;
            Title = "Horaires Pt";
            // MinDate stops navigation before the current month: at any time in a month, the
            // earliest day is that month's 1st.
            _calendar = new CustomCalendar
            {
                MinDate = new DateTime(today.Year, today.Month, 1),
                HeightRequest = StyleResource.CalenderHightRequest,
                SelectedDate = null,
                GridLinesColor = StyleResource.CalenderGridLines,
                GridLinesWidth = 1,
                GridLinesDisplayMode = Telerik.XamarinForms.Common.DisplayMode.Both
            };
            _calendar.SelectionChanged += Calendar_SelectionChanged;

            _noSession = new Label
            {
                Text = "Aucune session pour cette journée",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            // Each row is a PtRowViewAdmin; the list stays hidden until a day is loaded.
            _sessionList = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(typeof(PtRowViewAdmin)),
                SeparatorColor = Color.FromHex("#ddd"),
                IsVisible = false
            };
            _sessionList.ItemSelected += SessionList_ItemSelected;
            // Its text is set by LoadDay, which also makes it visible; until then the button is
            // hidden, so _day is always set when it is clicked.
            _addBtn = new Button
            {
                TextColor = StyleResource.ButtonTextColor,
                BackgroundColor = StyleResource.ButtonBackColor,
                CornerRadius = 20,
                IsVisible = false
            };
            _addBtn.Clicked += AddBtn_Clicked;

            Content = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 5),
                Children = { _calendar, _noSession, _sessionList, _addBtn }
            };
        }

        /// <summary>
        /// Reloads on every appearance, so a session added from PtAddPage shows on return.
        /// </summary>
        protected override void OnAppearing()
        {
            FillCalendar();
        }

        private void FillCalendar()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.ShowLoading("Se préparer...", MaskType.Black);
            });
            Task.Run(async () =>
            {
                _lstAppointments = await DataController.GetPtEvents().ConfigureAwait(false);
            }).ContinueWith(result =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _calendar.AppointmentsSource = _lstAppointments;
                    // Only now are day taps accepted, and a later reload leaves them accepted.
                    _allowDayClick = true;
                    UserDialogs.Instance.HideLoading();
                    // After a status change or a return from PtAddPage, this refreshes the day
                    // that was open.
                    if (_day != null)
                    {
                        LoadDay();
                    }
                });
            });
        }

        private void Calendar_SelectionChanged(object sender, Telerik.XamarinForms.Common.ValueChangedEventArgs<object> e)
        {
            // A null value also comes from the reset below, which raises SelectionChanged again;
            // this check stops that second call.
            if (!_allowDayClick || e.NewValue == null)
            {
                return;
            }

            _day = (DateTime)e.NewValue;
            // Cleared so that the same day can be tapped again.
            _calendar.SelectedDate = null;
            LoadDay();
        }

        private void LoadDay()
        {
            // One dd/MM/yyyy string serves as the request key and as the button text, e.g. the 5th
            // of March gives "05/03/" plus the year.
            var date = _day.Value.ToString("dd/MM/yyyy");
            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.ShowLoading("Obtenir les sessions...", MaskType.Black);
            });
            Task.Run(async () =>
            {
                _lstPtDay = await DataController.GetListPtPerDay(date).ConfigureAwait(false);
            }).ContinueWith(result =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _sessionList.ItemsSource = _lstPtDay;
                    _sessionList.IsVisible = _lstPtDay.Count > 0;
                    _noSession.IsVisible = _lstPtDay.Count == 0;
                    _addBtn.Text = "Ajouter une session le " + date;
                    _addBtn.IsVisible = true;
                    UserDialogs.Instance.HideLoading();
                });
            });
        }

        private async void AddBtn_Clicked(object sender, EventArgs e)
        {
            // Returns the tapped button's text, or "Annuler" when cancelled, which matches neither
            // choice.
            var type = await DisplayActionSheet("Type de session", "Annuler", null, "PT", "FA");
            if (type == "PT" || type == "FA")
            {
                // The type goes lower-cased, so PtAddPage gets "pt" or "fa".
                await Navigation.PushAsync(new PtAddPage(_day.Value.ToString("dd/MM/yyyy"), type.ToLower()));
            }
        }

        private async void SessionList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var session = e.SelectedItem as SqlAppointment;
            if (session == null)
            {
                return;
            }

            _sessionList.SelectedItem = null;
            // Other roles only clear the selection; they get no action sheet.
            if (App.MobUser.Role != "trainer" && App.MobUser.Role != "administrator" && App.MobUser.Role != "sales executive")
            {
                return;
            }

            // Any answer other than the two statuses, including Annuler, leaves the session
            // unchanged.
            var action = await DisplayActionSheet(session.Subject, "Annuler", null, "Terminée", "Annulée");
            string status;
            if (action == "Terminée")
            {
                status = "TERMINÉ";
            }
            else if (action == "Annulée")
            {
                status = "ANNULÉ";
            }
            else
            {
                return;
            }

            // Filled by the task before the continuation reads it; the continuation runs only
            // after the task ends.
            string res = "";
            UserDialogs.Instance.ShowLoading("mise à jour....", MaskType.Black);
            // The await covers the continuation, which only posts the alert to the main thread; it
            // does not wait for the alert.
            await Task.Run(async () =>
            {
                // Sends the id and status joined by ';', e.g. "42;TERMINÉ".
                res = await DataController.UpdatePtSession(session.SqlAppointmentId + ";" + status);
            }).ContinueWith(result =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                    // Success is recognised only when the server's reply is exactly the text
                    // "true".
                    UserDialogs.Instance.Alert(res == "true" ? "Terminé" : "Impossible de terminer l'action");
                    FillCalendar();
                });
            });
        }
    }
}
