/*
 * Shows a month calendar of the user's classes and opens the details for a tapped day. The
 * constructor builds the calendar, keeps it in a static field and starts FillCalendar.
 * FillCalendar loads every appointment in the background and enables day taps only once they are
 * set as the calendar's source. A tap looks up that day's appointments in the static list. None
 * gives an alert, one fetches the day's events and opens NortaLinPage for the first, and more than
 * one opens IntermediateTabPage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using App1111.Controllers;
using App1111.Helpers;
using App1111.Models;
using Telerik.XamarinForms.Input;

namespace App1111.Client
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    internal class ClassSchedule : ContentPage
    {
        /// <summary>
        /// Stays false until FillCalendar's continuation runs, so taps made before the appointments
        /// arrive only clear the selection.
        /// </summary>
        public bool AllowDayClick;
        public static RadCalendar Calendar;

        public static List<Appointment> LstApointments = new List<Appointment>();
        public static List<SqlAppointment> LstEventsDay;

        public ClassSchedule()
        {
            var today = DateTime.Now;
            Title = "Détails du cours";
            // MinDate is the first day of the current month, so any day in March gives March 1,
            // and dates before it fall outside the calendar's range.
            Calendar = new CustomCalendar()
            {
                MinDate = new DateTime(today.Year, today.Month, 1),
                HeightRequest = StyleResource.CalenderHightRequest,
                SelectedDate = null,
                GridLinesColor = StyleResource.CalenderGridLines,
                GridLinesWidth = 1,
                GridLinesDisplayMode = Telerik.XamarinForms.Common.DisplayMode.Both
            };
            Calendar.SelectionChanged += Calendar_ItemSelected;

            FillCalendar();

            var stack = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 5),
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    Calendar
                }
            };

            Content = stack;


        }

        private async void Calendar_ItemSelected(object sender, Telerik.XamarinForms.Common.ValueChangedEventArgs<object> e)
        {
            try
            {
                // A null NewValue, or any value that is not a DateTime, skips the lookup and falls
                // through to clearing the selection.
                if (AllowDayClick)
                {
                    // ReSharper disable once TryCastAlwaysSucceeds
                    if (e.NewValue as DateTime? != null)
                    {
                        var selectedDate = e.NewValue as DateTime?;

                        // Only the date parts are compared, so a class at any hour of the tapped
                        // day is counted.
                        var select = LstApointments.FindAll(c => c.StartDate.Date == selectedDate.Value.Date);
                        if (select.Count == 0)
                        {
                            UserDialogs.Instance.Alert("Aucun événement pour cette journée.");
                        }
                        else if (select.Count == 1)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                UserDialogs.Instance.ShowLoading("Obtenir les détails de la classe...", MaskType.Black);
                            });
                            // The day is sent to GetAllDayEvents as dd/MM/yyyy text. The
                            // continuation runs once the task ends, whether it completed or
                            // faulted, and moves to the main thread for navigation and the dialog.
                            await Task.Run(async () =>
                            {
                                LstEventsDay =
                                    await
                                        DataController.GetAllDayEvents(selectedDate.Value.ToString("dd/MM/yyyy"))
                                            .ConfigureAwait(false);
                            }).ContinueWith(result =>
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    // GetAllDayEvents gives null for a body of null; then, as with
                                    // no class, nothing opens and the overlay is hidden.
                                    if (LstEventsDay != null && LstEventsDay.Count != 0)
                                    {
                                        var page = new NortaLinPage(LstEventsDay.First());
                                        await Navigation.PushAsync(page, true).ConfigureAwait(false);
                                    }
                                    UserDialogs.Instance.HideLoading();
                                });
                            });
                        }
                        else if (select.Count > 1)
                        {
                            // The date text is used again as a format string, whose digits are
                            // copied as they are, so IntermediateTabPage gets the day as
                            // dd/MM/yyyy for its title and its fetch.
                            var page = new IntermediateTabPage(
                                    selectedDate.Value.Date.ToString(selectedDate.Value.ToString("dd/MM/yyyy"),
                                        new CultureInfo("en-US")));
                            await Navigation.PushAsync(page, true);
                        }
                    }
                }

                // The selection is cleared after every tap, handled or not, so the next tap on the
                // same day is again a change of selection.
                var cal = sender as RadCalendar;
                if (cal != null)
                    cal.SelectedDate = null;

            }
            catch (Exception)
            {
                UserDialogs.Instance.Alert("Un erreur est survenue, veuillez réessayer plus tard");
            }

        }

        private void FillCalendar()
        {
            try
            {

                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading("Se préparer...", MaskType.Black);
                });
                // This task is not awaited, so the constructor returns before the appointments
                // load. The static LstApointments is replaced as a whole by the result.
                Task.Run(async () =>
                {
                    LstApointments = await DataController.GetCalenderEvents().ConfigureAwait(false);
                }).ContinueWith(result =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // This runs on the main thread and uses the static Calendar, which belongs
                        // to the most recently constructed page.
                        Calendar.AppointmentsSource = LstApointments;
                        AllowDayClick = true;
                        UserDialogs.Instance.HideLoading();
                    });
                });
            }
            catch (Exception)
            {
            }


        }
    }
}
