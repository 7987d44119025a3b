/*
 * Builds an about-us page showing a name, a description, website and social links, client
 * feedback, up to five photos in a carousel, and contact details. The constructor sets the
 * starting visibility and then starts the load. The load shows a loading overlay, fetches one
 * AboutUsModel from DataController on a background task, and then returns to the main thread to
 * fill the XAML controls. Photos are gathered into the public list field and bound to the
 * carousel, and a placeholder image is shown when there are none. Tapping the Facebook or
 * Instagram label opens that app through a custom-scheme URI, and an alert is shown if that
 * throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using App1111.Controllers;
using App1111.Models;
using Xamarin.Forms;
using FontAttributes = Xamarin.Forms.FontAttributes;
using TapGestureRecognizer = Xamarin.Forms.TapGestureRecognizer;
using Label = Xamarin.Forms.Label;
using View = Xamarin.Forms.View;
using Xamarin.Forms.Xaml;

namespace App1111.Client
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutUs : ContentPage
    {
        /// <summary>
        /// LoadAboutUs is called last, so InitializeComponent has created the named controls before
        /// any of them are read or written.
        /// </summary>
        public AboutUs()
        {
            InitializeComponent();
            Title = "À propos de nous";
            // This is only the starting state. When any photo arrives, the load sets CarouselZoos
            // visible again, so on iOS the carousel still reappears in that case.
            if (Device.RuntimePlatform == "iOS")
            {
                CarouselZoos.IsVisible = false;
            }
            ImageReplacement.IsVisible = true;
            BackgroundColor = Color.White;
            LoadAboutUs();
        }

        /// <summary>
        /// This list holds the carousel items for this page instance. It is public and is filled
        /// only by LoadAboutUs.
        /// </summary>
        public List<CarrouselItem> list = new List<CarrouselItem>();
        /// <summary>
        /// Returns as soon as the fetch is scheduled, so the controls are filled later, after the
        /// constructor has returned.
        /// </summary>
        public void LoadAboutUs()
        {
            // Starts as an empty model so the continuation always has an object to read, even when
            // the fetch throws and the variable is never reassigned.
            var aboutUsModel = new AboutUsModel();
            try
            {
                // The loading overlay is queued on the main thread so it works no matter which
                // thread calls LoadAboutUs.
                Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading("Chargement ...",MaskType.Black));
                // ContinueWith with no options runs whether the fetch finished or faulted, so
                // HideLoading is reached in both cases. The continuation's argument is not read;
                // the data comes through the captured aboutUsModel variable instead.
                Task.Run(async () =>
                {
                    aboutUsModel = await DataController.GetAboutUs();
                }).ContinueWith((result) =>
                {
                    // The continuation runs on a pool thread, so every control update is sent back
                    // to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        GymName.Text = aboutUsModel.GymName;
                        GymName.FontAttributes = FontAttributes.Bold;
                        Description.FormattedText = aboutUsModel.Description;
                        // Each labelled field is two spans, a bold caption and a plain value.
                        // Unlike Facebook and Instagram below, the website gets no link colour and
                        // no tap handler.
                        var website = new FormattedString();
                        website.Spans.Add(new Span
                        { Text = "Site Internet: ", FontAttributes = FontAttributes.Bold });
                        website.Spans.Add(new Span
                        { Text = aboutUsModel.website, FontAttributes = FontAttributes.None });
                        Website.FormattedText = website;

                        var facebook = new FormattedString();
                        facebook.Spans.Add(new Span
                        { Text = "Facebook: ", FontAttributes = FontAttributes.Bold });
                        facebook.Spans.Add(new Span
                        { Text = aboutUsModel.Facebook,ForegroundColor = Color.FromHex("1a0dab"), FontAttributes = FontAttributes.None });
                        Facebook.FormattedText = facebook;
                        var FacebookClick = new TapGestureRecognizer();
                        // The handler captures the model, so a tap uses the FbUserId from this
                        // load.
                        FacebookClick.Tapped += (s,e) => FacebookOnLabelClicked(aboutUsModel.FbUserId);
                        Facebook.GestureRecognizers.Add(FacebookClick);
                        var instagram = new FormattedString();
                        instagram.Spans.Add(new Span
                        { Text = "Instagram: ", FontAttributes = FontAttributes.Bold });
                        instagram.Spans.Add(new Span
                        { Text = aboutUsModel.InstaGram, ForegroundColor = Color.FromHex("1a0dab"), FontAttributes = FontAttributes.None });
                        Insta.FormattedText = instagram;
                        var instaClick = new TapGestureRecognizer();
                        instaClick.Tapped += (s,e) => InstaOnLabelClicked(aboutUsModel.InstaUser);
                        Insta.GestureRecognizers.Add(instaClick);
                        // With null or empty feedback, the FeedBack label keeps whatever text the
                        // XAML gave it.
                        if(!string.IsNullOrEmpty(aboutUsModel.ClientFeedback))
                        {
                            var feedback = new FormattedString();
                            feedback.Spans.Add(new Span
                            { Text = "Commentaires de nos clients: ", FontAttributes = FontAttributes.Bold });
                            feedback.Spans.Add(new Span
                            { Text = aboutUsModel.ClientFeedback, FontAttributes = FontAttributes.None });
                            FeedBack.FormattedText = feedback;
                        }
                        // Queued as a separate main-thread callback, so it runs only after the
                        // current one returns. The location section and HideLoading therefore
                        // happen before the carousel is built.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Photos are added in slot order Image1 to Image5, and any null or
                            // empty array is skipped. For example, Image1 and Image3 set with the
                            // rest null gives a two-item carousel showing Image1 and then Image3.
                            if (aboutUsModel.Image1 != null && aboutUsModel.Image1.Length > 0)
                            {
                                // FromStream takes a factory, so each time the image is loaded a
                                // new MemoryStream is opened over the same bytes.
                                this.list.Add(new CarrouselItem
                                {
                                    Photo = null,
                                    ImageUrl = ImageSource.FromStream(() => new MemoryStream(aboutUsModel.Image1))
                                });
                            }

                            if (aboutUsModel.Image2 != null && aboutUsModel.Image2.Length > 0)
                            {
                                this.list.Add(new CarrouselItem
                                {
                                    Photo = null,
                                    ImageUrl = ImageSource.FromStream(() => new MemoryStream(aboutUsModel.Image2))
                                });
                            }

                            if (aboutUsModel.Image3 != null && aboutUsModel.Image3.Length > 0)
                            {
                                this.list.Add(new CarrouselItem
                                {
                                    Photo = null,
                                    ImageUrl = ImageSource.FromStream(() => new MemoryStream(aboutUsModel.Image3))
                                });
                            }

                            if (aboutUsModel.Image4 != null && aboutUsModel.Image4.Length > 0)
                            {
                                this.list.Add(new CarrouselItem
                                {
                                    Photo = null,
                                    ImageUrl = ImageSource.FromStream(() => new MemoryStream(aboutUsModel.Image4))
                                });
                            }

                            if (aboutUsModel.Image5 != null && aboutUsModel.Image5.Length > 0)
                            {
                                this.list.Add(new CarrouselItem
                                {
                                    Photo = null,
                                    ImageUrl = ImageSource.FromStream(() => new MemoryStream(aboutUsModel.Image5))
                                });
                            }

                            // Chooses between the carousel and the placeholder. When any photo
                            // exists, this also undoes the iOS hiding done in the constructor.
                            if (this.list.Count > 0)
                            {
                                ImageReplacement.IsVisible = false;
                                CarouselZoos.IsVisible = true;
                                // The field list is set as ItemsSource only after all items are
                                // added. The list is never replaced, so calling LoadAboutUs
                                // again would append more items to it.
                                CarouselZoos.ItemsSource = this.list;
                            }
                            else
                            {
                                ImageReplacement.IsVisible = true;
                                CarouselZoos.IsVisible = false;
                            }
                        });
                        // A non-empty Locations list replaces the single contact block with one
                        // block per location. A null or empty list falls back to the model's own
                        // Address, Email and PhoneNumber.
                        if (aboutUsModel.Locations != null && aboutUsModel.Locations.Any())
                        {
                            // These three names refer to the page's XAML labels. Inside the loop
                            // below, locals named MobileNumber and Address shadow the fields, so
                            // edits there affect only the new per-location labels.
                            Email.IsVisible = false;
                            Address.IsVisible = false;
                            MobileNumber.IsVisible = false;
                            foreach (var location in aboutUsModel.Locations)
                            {
                                var locationName = new Label
                                {
                                    Text = location.LocationName,
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = 18,
                                    TextColor = Color.Black
                                };
                                // From here to the end of the loop body, MobileNumber means this
                                // new label, not the page field hidden above.
                                var MobileNumber = new Label
                                {
                                    HorizontalOptions = LayoutOptions.FillAndExpand, 
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    TextColor = Color.Black
                                };
                                var MailId = new Label
                                {
                                    HorizontalOptions = LayoutOptions.FillAndExpand, 
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    TextColor = Color.Black,

                                    
                                };
                                var Address = new Label
                                {
                                    HorizontalOptions = LayoutOptions.FillAndExpand, 
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    TextColor = Color.Black
                                };
                                var email = new FormattedString();
                                email.Spans.Add(new Span
                                { Text = "Email: ", FontAttributes = FontAttributes.Bold });
                                email.Spans.Add(new Span
                                { Text =  location.Email, FontAttributes = FontAttributes.None });
                                MailId.FormattedText = email;

                                
                                var phoneful = new FormattedString();
                                phoneful.Spans.Add(new Span
                                {
                                    Text = "Numéro de téléphone: ",
                                    FontAttributes = FontAttributes.Bold
                                });
                                phoneful.Spans.Add(new Span
                                {
                                    Text = location.PhoneNumber,
                                    FontAttributes = FontAttributes.None
                                });
                                MobileNumber.FormattedText = phoneful;
                                
                                var addressful = new FormattedString();
                                addressful.Spans.Add(new Span
                                {
                                    Text = "Adresse: ",
                                    FontAttributes = FontAttributes.Bold
                                });
                                addressful.Spans.Add(new Span
                                {
                                    Text = location.Address,
                                    FontAttributes = FontAttributes.None
                                });
                                Address.FormattedText = addressful;
                                // The 1-unit black BoxView at the top of each block acts as a
                                // divider line between locations.
                                var boxView = new BoxView
                                {
                                    HeightRequest = 1, 
                                    WidthRequest = 1, 
                                    BackgroundColor = Color.Black
                                    
                                };
                                // The order of Children sets the display order: divider, name,
                                // email, phone, address. The bottom padding of 20 spaces the
                                // blocks apart.
                                var stackLayout = new StackLayout
                                {
                                    BackgroundColor = Color.White,
                                    Padding = new Thickness(0,0,0,20),
                                    Children = {boxView,locationName, MailId,MobileNumber,Address}
                                };
                                // Blocks are only appended, never cleared, so they appear in the
                                // same order as Locations.
                                LayoutLocation.Children.Add(stackLayout);
                            }
                        }
                        else
                        {
                            // One FormattedString variable serves all three fields. Each label is
                            // assigned before the variable is pointed at a new instance, so every
                            // label keeps its own string.
                            var phoneful = new FormattedString();
                            phoneful.Spans.Add(new Span{
                                Text = "Adresse: ",
                                FontAttributes = FontAttributes.Bold
                            });
                            phoneful.Spans.Add(new Span{
                                Text = aboutUsModel.Address,
                                FontAttributes = FontAttributes.None
                            });
                            Address.FormattedText = phoneful;
                            phoneful = new FormattedString();
                            phoneful.Spans.Add(new Span
                            {
                                Text = "Email: ",
                                FontAttributes = FontAttributes.Bold
                            });
                            phoneful.Spans.Add(new Span
                            {
                                Text = aboutUsModel.Email,
                                FontAttributes = FontAttributes.None
                            });
                            Email.FormattedText = phoneful;
                            phoneful = new FormattedString();
                            phoneful.Spans.Add(new Span
                            {
                                Text = "Numéro de téléphone: ",
                                FontAttributes = FontAttributes.Bold
                            });
                            phoneful.Spans.Add(new Span
                            {
                                Text = aboutUsModel.PhoneNumber,
                                FontAttributes = FontAttributes.None
                            });
                            MobileNumber.FormattedText = phoneful;
                        }
                        // This sits at the end of the first main-thread callback, so the overlay
                        // closes before the queued carousel callback runs.
                        UserDialogs.Instance.HideLoading();
                    });
                });



            }
            catch (Exception)
            {
            }
        }

        private void InstaOnLabelClicked(string yourUserName)
        {
            try
            {
                var uri = new System.Uri("instagram://user?username=" + yourUserName);
                Device.OpenUri(uri);
            }
            catch (Exception)
            {
                UserDialogs.Instance.Alert("Page non disponible pour le moment");
            }
        }

        private void FacebookOnLabelClicked(string userId)
        {
            try
            {
                var uri = new System.Uri("fb://page/" + userId);
                Device.OpenUri(uri);
            }
            catch (Exception)
            {
                UserDialogs.Instance.Alert("Page non disponible pour le moment");
            }
        }

		/// <summary>
		/// This returns null for null input. Each call to the returned source's factory makes a new
		/// stream over the bytes, so the image can be loaded again.
		/// </summary>
		public static ImageSource ConvertImage(byte[] imageData)
		{
			if(imageData == null)
				return null;
			// MemoryStream wraps the captured array without copying it, so the source reads the
			// array's contents as they are when the image loads.
			return ImageSource.FromStream(() => new MemoryStream(imageData));
		}
	}
}
