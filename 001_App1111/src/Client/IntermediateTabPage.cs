/*
 * A tabbed page of the classes on one day, with one tab per location. The constructor starts the
 * fetch without waiting for it. When the events arrive, the continuation builds the tabs on the
 * main thread and makes the user's default location the current tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using App1111.Controllers;
using App1111.Helpers;
using App1111.Models;
using Device = Xamarin.Forms.Device;

namespace App1111.Client
{
    public class IntermediateTabPage : TabbedPage
    {
        /// <summary>
        /// The fetch result replaces this and may be null. A null or empty result adds no tabs and
        /// only hides the overlay.
        /// </summary>
        public List<SqlAppointment> lstEventsDay = new List<SqlAppointment>();

        public IntermediateTabPage(string date)
        {
            Title = "Cours pour " + date;
            BarBackgroundColor = StyleResource.TabbarColor;
            GetAllDayEvents(date);
        }

        private void GetAllDayEvents(string date)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading("Obtenir des cours ...", MaskType.Black);
                });
                Task.Run(async () =>
                {
                    lstEventsDay = await DataController.GetAllDayEvents(date);
                }).ContinueWith(result =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var userLocation = App1111.Helpers.Helpers.GetMobUser().DefaultLocation;
                        if (lstEventsDay != null && lstEventsDay.Count > 0)
                        {
                            // Groups the classes by IdLocation in ascending order: classes at
                            // locations 3, 1 and 3 give a tab for 1, then a tab for 3 holding two
                            // classes. Each tab takes its title from its first class's Location.
                            var lists =
                                lstEventsDay.GroupBy(p => p.IdLocation, p => p, (key, g) => new { IdLocation = key, ListClasses = g.ToList() })
                                    .OrderBy(f => f.IdLocation).ToList();
                            foreach (var list in lists)
                            {
                                var strName = list.ListClasses.FirstOrDefault()?.Location;
                                Children.Add(new ListClasses(list.ListClasses, strName));
                            }

                            // The tab of the location whose id equals the user's DefaultLocation
                            // becomes current; when none matches, the first tab stays current.
                            var page = Children.ElementAtOrDefault(lists.FindIndex(l => l.IdLocation.ToString() == userLocation));
                            // FindIndex gives -1 when nothing matches, and ElementAtOrDefault(-1)
                            // gives null. Tab indexes match group indexes because the tabs were
                            // added in group order.
                            CurrentPage = page ?? CurrentPage;
                        }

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
