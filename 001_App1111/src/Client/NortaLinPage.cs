/*
 * Builds a detail page for one class appointment from a SqlAppointment and lets the signed-in user
 * book a place in it or cancel an existing booking. The constructor decides which of the book and
 * cancel buttons show and which click handler the book button gets. That choice rests on the
 * user's role, how full the class is, whether seats are numbered, whether the user already booked
 * and how far off the start is. The header picture loads in the background through LoadImageAsync
 * while a spinner runs over it. BookBtnFunction and CancelBtnFunction both show a loading dialog
 * and call DataController off the UI thread. On success they replace the app's main page with a
 * fresh StartMenu; otherwise they show the server's reason or a generic error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using App1111.Controllers;
using App1111.Helpers;
using App1111.Models;
using Xamarin.Forms;
namespace App1111.Client
{
    public class NortaLinPage: ContentPage
    {
        /// <summary>
        /// Appointment id kept for the booking and cancel calls, which send it to DataController as
        /// a string.
        /// </summary>
        private readonly int _sqlAppointmentId;
        /// <summary>
        /// Time the page was built; compared with the start so booking is hidden for classes that
        /// have already begun.
        /// </summary>
        private DateTime now;
        /// <summary>
        /// False when the user is signed out or the class is full; BookBtnFunction then only shows
        /// the sign-in alert instead of booking.
        /// </summary>
        private bool availability;
        /// <summary>
        /// Seat numbers offered in the seat picker; set only when the appointment uses numbered
        /// seats, which is also the only case that wires the picker handler.
        /// </summary>
        private List<Int32> availablePosition;
        /// <summary>
        /// Header picture: either filled later by LoadImageAsync or replaced by a bundled file in
        /// the constructor, and whichever instance it holds when the layout is built is the one
        /// shown.
        /// </summary>
        private Image image;
        /// <summary>
        /// Spinner centred over the header, started only when a server image is expected and
        /// stopped by LoadImageAsync whether or not an image came back.
        /// </summary>
        private ActivityIndicator indicator;

        public NortaLinPage(SqlAppointment sqlApp)
        {
            now = DateTime.Now;
            image = new Image() { Aspect = Aspect.AspectFill };
            indicator = new ActivityIndicator()
            {
                Color = new Color(0.5),
                WidthRequest = 100,
                HeightRequest = 100,
                Scale = 0.4
            };

            try
            {
                _sqlAppointmentId = sqlApp.SqlAppointmentId;
                var absoluteLayOut = new AbsoluteLayout
                {
                    HeightRequest = 250,
                    BackgroundColor = Color.Black
                };
                // Starts true and is cleared below when the user is signed out or no places are
                // left.
                availability = true;
                var bookBtn = new Button()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = "Reserve maintenant",
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(20,5),
                    BackgroundColor = StyleResource.StatusBarColor,
                    TextColor = Color.White,
                    CornerRadius = 20,
                    IsVisible= true
                };

                // Hidden unless the user already holds a booking for this class, in which case it
                // takes the book button's place.
                var cancelBtn = new Button()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = "Annuler",
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(20, 5),
                    BackgroundColor = StyleResource.StatusBarColor,
                    TextColor = Color.White,
                    CornerRadius = 20,
                    IsVisible=false
                };


                // A missing role means signed out: the button text becomes a sign-in prompt and
                // clicking it pushes the start page instead of booking.
                if (App.MobUser.Role == "" ||
                    string.IsNullOrEmpty(App.MobUser.Role))
                {
                    availability = false;
                    bookBtn.Text = "S'il vous plait Connectez-vous d'abord";
                    bookBtn.Clicked += async (sender, args) => { await Navigation.PushAsync(new StartPage()); };
                }

                var courseName = new Label
                {
                    Text = sqlApp.Subject,
                    FontSize = 22,
                    FontFamily = "AvenirNext-DemiBold",
                    TextColor = Color.White,
                    WidthRequest = 210,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                var courseLoc = new Label
                {
                    Text = sqlApp.Stad,
                    TextColor = Color.FromHex("#ddd"),
                    FontFamily = "AvenirNextCondensed-Medium"
                };
                var lnBox = new BoxView()
                {
                    Color = Color.Black.MultiplyAlpha(0.7)
                };
                var attendBox = new Label()
                {
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 26,
                    HorizontalTextAlignment = TextAlignment.Center
                };

                // A full class turns booking off. Because this equality runs first, 0 attendees
                // with capacity 0 also lands here, so the next branch only catches capacity 0 with
                // a nonzero attendee count. Otherwise the count shows as attendees over capacity,
                // e.g. 12/20 under the heading.
                if (sqlApp.ClassAttendeesNumber == sqlApp.ClassCapacity)
                {
                    availability = false;
                    attendBox.Text = "Pas de places disponibles";
                }
                else if (sqlApp.ClassAttendeesNumber == 0 && sqlApp.ClassCapacity == 0 || sqlApp.ClassCapacity == 0)
                {
                    attendBox.Text = "Places disponibles\nN/A";
                }
                else
                {
                    attendBox.Text = "Places disponibles\n" + sqlApp.ClassAttendeesNumber + "/" + sqlApp.ClassCapacity;
                }

                // Start and end use day/month/year with 24-hour time; the empty strings between
                // newlines put blank lines between the dates, the trainer name and the gender
                // line.
                var strtEndTime = new Frame
                {
                    Padding = new Thickness(20, 5),
                    HasShadow = false,
                    BackgroundColor = Color.Transparent,
                    Content = new Label
                    {
                        FontSize = 14,
                        TextColor = Color.FromHex("#ddd"),
                        Text = "Date de début: " + sqlApp.Start.ToString("dd/MM/yyyy HH:mm") + "\n" + 
                               "Date de fin: " + sqlApp.End.ToString("dd/MM/yyyy HH:mm") +  "\n" + "" + "\n" +
                               "Nom du formateur: " + sqlApp.EmployeeName + "\n" + "" + "\n" + 
                               sqlApp.Gender + "\n"
                    }
                };


                var imagePic = new Image()
                {
                    HeightRequest = 100,
                    WidthRequest = 100
                };

                // The lambda opens a fresh MemoryStream over the trainer bytes each time the
                // source is read.
                if (sqlApp.TrainerImage != null)
                {
                    imagePic.Source = ImageSource.FromStream(() => new MemoryStream(sqlApp.TrainerImage));
                }

                // With a server image the spinner runs and the constructor-created image stays, to
                // be filled in later; otherwise the field is replaced by a bundled picture. The
                // replacement has to happen here, before the field is placed in the layout below,
                // or the empty image would be the one shown.
                if (sqlApp.IsImageAvailable)
                {
                    indicator.IsRunning = true;
                    // Not awaited, so the constructor carries on building the page while the image
                    // is fetched.
                    LoadImageAsync(sqlApp.SqlAppointmentId);
                }
                else
                {
                    image = new Image() { Source = ImageSource.FromFile("O7MF4F0.png") };
                }

                if (string.IsNullOrEmpty(App.MobUser.Role))
                {
                    // Signed out, the button only opens the sign-in page.
                }
                else if (sqlApp.IsPlaceBook)
                {
                    // Numbered seats: the click opens the seat picker over RemainingPlaces; in the
                    // else branch the click books directly with seat 0.
                    bookBtn.Clicked += OnActionSheetSimpleClicked;
                    this.availablePosition = sqlApp.RemainingPlaces;
                }
                else
                {
                    bookBtn.Clicked += BookBtn_Clicked;
                }
                

                // With all flags set, x, y, width and height are proportions of the header: this
                // band sits at the bottom (y 1) across the full width and covers 30% of the 250
                // height, darkening the area under the course name and location.
                AbsoluteLayout.SetLayoutFlags(lnBox, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(lnBox, new Rectangle(0, 1, 1, 0.3));
                AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(courseName, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(courseName, new Rectangle(1.1, 1.2, 0.95, 0.4));
                // Only the position is proportional here; width and height size themselves to the
                // text.
                AbsoluteLayout.SetLayoutFlags(courseLoc, AbsoluteLayoutFlags.PositionProportional);
                AbsoluteLayout.SetLayoutBounds(courseLoc, new Rectangle(0.1, 0.95, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(indicator, AbsoluteLayoutFlags.All);
                // Centred, half the header's width and height.
                AbsoluteLayout.SetLayoutBounds(indicator, new Rectangle(0.5, 0.5, 0.5, 0.5));

                // Children draw in the order added, so the image goes first and the dark band,
                // labels and spinner sit on top of it.
                absoluteLayOut.Children.Add(image);
                absoluteLayOut.Children.Add(lnBox);
                absoluteLayOut.Children.Add(courseName);
                absoluteLayOut.Children.Add(courseLoc);
                absoluteLayOut.Children.Add(indicator);

                // Once the class has started, the book button and the place count are hidden and
                // disabled.
                if (sqlApp.Start < now)
                {
                    bookBtn.IsVisible = false;
                    attendBox.IsVisible = false;
                    bookBtn.IsEnabled = false;
                    attendBox.IsEnabled = false;
                }

                // A user who already booked sees the cancel button instead of the book button.
                if (sqlApp.IsBookedByUser)
                {
                    cancelBtn.IsVisible = true;
                    bookBtn.IsVisible = false;
                    cancelBtn.Clicked += CancelBtn_Clicked;
                }

                // TimeSpan.Days truncates toward zero: a start 47 hours away gives 1 and keeps the
                // buttons, 48 hours gives 2 and hides them, and a start less than a day in the
                // past gives 0, so this check does not catch it.
                var timeDif = sqlApp.Start - DateTime.Now;



                // This also hides the cancel button shown above, so both booking and cancelling
                // are offered only inside this window.
                if (timeDif.Days > 1 || timeDif.Days < 0)
                {
                    bookBtn.IsVisible = false;
                    attendBox.IsVisible = false;
                    bookBtn.IsEnabled = false;
                    attendBox.IsEnabled = false;
                    cancelBtn.IsVisible = false;
                }

                Title = "Détails du cours";
                var layOut = new StackLayout
                {
                    BackgroundColor = Color.FromHex("#333"),
                    Children = {
                        absoluteLayOut,
                        strtEndTime,
                        attendBox,
                        bookBtn,
                        cancelBtn
                    }
                };

                Content = new ScrollView
                {
                    Content = layOut
                };
            }
            catch (Exception e)
            {
                // Logs the failure and rethrows so the caller still sees it.
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Queues the fetch on the main thread: the awaited server call does not block it, and the
        /// image and spinner are then updated where UI changes are allowed. A null response keeps
        /// the current image, and the spinner stops either way. The returned task completes as soon
        /// as the work is queued, not when the image arrives.
        /// </summary>
        private async Task LoadImageAsync(Int32 sqlAppointmentId)
        {
            

            Device.BeginInvokeOnMainThread(async () =>
            {
                var response = await DataController.GetImageFromServer(sqlAppointmentId);
                if (response != null)
                {
                    image.Source = ImageSource.FromStream(() => new MemoryStream(response));
                    image.Aspect = Aspect.AspectFill;
                }
                indicator.IsRunning = false;
            });

        }

        /// <summary>
        /// Asks for confirmation first and only runs the cancellation when the user taps Oui.
        /// </summary>
        private void CancelBtn_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {

                var config = new ConfirmConfig
                {
                    OkText = "Oui",
                    CancelText = "Annuler",
                    Message = "Êtes-vous sûrs de vouloir annuler?",
                    Title = "Se déconnecter"
                };
                var result = await UserDialogs.Instance.ConfirmAsync(config);
                if (result) CancelBtnFunction();
            });
        }



        

        /// <summary>
        /// DisplayActionSheet returns null when dismissed and otherwise the tapped text. That is
        /// either the cancel label or a seat number such as "3", which is passed on as the booking
        /// position.
        /// </summary>
        private async void OnActionSheetSimpleClicked(object sender, EventArgs e)
        {
            string action = await DisplayActionSheet("Veuillez choisir votre siège",
                "Annuler",null, this.availablePosition.ConvertAll(i => i.ToString()).ToArray());
            if (action != null && !action.ToLower().Equals("cancel") && !action.ToLower().Equals("annuler")) {
                    BookBtnFunction(action);
            }
      
        }

        /// <summary>
        /// Shows a loading dialog, runs CancelBooking on a pool thread, then in ContinueWith goes
        /// back to the main thread to read the result. bookResult is a captured local written by
        /// the first task and read only after it finishes; if the call throws, it stays null and
        /// the generic message shows. Success swaps the whole main page for a new StartMenu with
        /// the status bar colours, so this page and its stack are dropped. The method returns
        /// before the call ends.
        /// </summary>
        public void CancelBtnFunction() {
            BookResult bookResult;
            try
            {
                bookResult = null;
                Device.BeginInvokeOnMainThread(() => {
                    UserDialogs.Instance.ShowLoading("Annuler votre réservation...",
                        MaskType.None);
                });
                    Task.Run(async () =>
                    {
                        bookResult = await DataController.CancelBooking(_sqlAppointmentId.ToString());
                    }).ContinueWith((result) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (bookResult != null && bookResult.Result)
                            {
                                var navPage = new NavigationPage(new StartMenu(App.MobUser.Role));


                                navPage.SetValue(NavigationPage.BarBackgroundColorProperty, StyleResource.StatusBarColor);
                                navPage.SetValue(NavigationPage.BarTextColorProperty, StyleResource.BarTextColor);

                                Application.Current.MainPage = navPage;
                                UserDialogs.Instance.HideLoading();
                                UserDialogs.Instance.Alert("Annuler terminé", null, null);
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                                UserDialogs.Instance.Alert(bookResult?.Reason ?? "Un erreur est survenue, veuillez réessayer plus tard", null, null);
                            }
                        });
                    });
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Books the given seat, "0" when seats are not numbered. Without availability it only
        /// shows the sign-in alert, and a stored user who is not authenticated is sent to a fresh
        /// StartMenu. Otherwise it follows the same loading, background call and main-thread result
        /// path as CancelBtnFunction, using PerformBooking.
        /// </summary>
        public void BookBtnFunction(String position = "0")
        {
            BookResult bookResult;
            try
            {
                var mobUser = Helpers.Helpers.GetMobUser();
                if (!availability)
                {
                    UserDialogs.Instance.Alert("S'il vous plait Connectez-vous d'abord", null, null);
                }
                else
                {
                    if (!mobUser.IsAuthenticated)
                    {
                        var navPage = new NavigationPage(new StartMenu(mobUser.Role))
                        {
                        };

                        navPage.SetValue(NavigationPage.BarBackgroundColorProperty, StyleResource.StatusBarColor);
                        navPage.SetValue(NavigationPage.BarTextColorProperty, StyleResource.BarTextColor);

                        Application.Current.MainPage = navPage;
                    }
                    else
                    {
                        bookResult = null;
                        Device.BeginInvokeOnMainThread(() => {
                            UserDialogs.Instance.ShowLoading("Réservation de votre classe...",
                                MaskType.None);
                        });
                            Task.Run(async () =>
                            {
                                bookResult = await DataController.PerformBooking(_sqlAppointmentId.ToString(), position);
                            }).ContinueWith((result) =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (bookResult != null && bookResult.Result)
                                    {
                                        var navPage = new NavigationPage(new StartMenu(App.MobUser.Role))
                                        {
                                        };

                                        navPage.SetValue(NavigationPage.BarBackgroundColorProperty, StyleResource.StatusBarColor);
                                        navPage.SetValue(NavigationPage.BarTextColorProperty, StyleResource.BarTextColor);

                                        Application.Current.MainPage = navPage;
                                        UserDialogs.Instance.HideLoading();
                                        UserDialogs.Instance.Alert("Réservation terminée", null, null);
                                    }
                                    else
                                    {
                                        UserDialogs.Instance.HideLoading();
                                        UserDialogs.Instance.Alert(bookResult?.Reason ?? "Un erreur est survenue, veuillez réessayer plus tard", null, null);
                                    }

                                });
                            });
                    }
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Direct booking for appointments without numbered seats.
        /// </summary>
        private void BookBtn_Clicked(object sender, EventArgs e)
        {
            BookBtnFunction("0");
        }
    }
}
