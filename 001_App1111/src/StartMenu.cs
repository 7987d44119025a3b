/*
 * Builds the home screen: a logo above a three-column grid of icon buttons, with the set of
 * buttons chosen by the role string passed in. Both constructors create the grid, call
 * BuildGridStructure and then BuildDefaultMenu, and only after that add the buttons for the role,
 * so rows and columns exist before any child is placed. Each IconButtonStackLayout takes a label,
 * an image file and a page type, and is placed with Children.Add(view, column, row). No role
 * builder uses cell (0,0), so the class schedule button placed there by BuildDefaultMenu stays in
 * every menu. The filled grid is stacked under the logo and becomes the page content.
 */
using App1111.Admin;
using App1111.Client;
using App1111.Controllers;
using App1111.Helpers;
using App1111.Models;
using App1111.Trainer;
using Xamarin.Forms;

namespace App1111
{
    public class StartMenu : ContentPage
    {
        /// <summary>
        /// Height of the fixed bottom row. Because the field is static, the iOS value of 20 set in
        /// BuildGridStructure carries over to every StartMenu created later in the same process.
        /// </summary>
        private static int _textGridHeight = 40;
        /// <summary>
        /// Grid with three columns and four rows. Every menu builder writes into it by column index
        /// 0 to 2 and row index 0 to 2.
        /// </summary>
        readonly Grid _grid;
        /// <summary>
        /// Logo shown above the grid. The role constructor gives it a larger top margin on iOS.
        /// </summary>
        readonly Image _logoImage;

        /// <summary>
        /// Builds the rows and columns of the menu grid
        /// </summary>
        private void BuildGridStructure()
        {
            // On iOS the fixed-height text row shrinks from 40 to 20 units.
            if (Device.RuntimePlatform == "iOS")
            {
                _textGridHeight = 20;
            }

            // Rows 0 to 2 hold the icon buttons and share the leftover height equally (6* each),
            // while row 3 keeps the fixed _textGridHeight.
            _grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6, GridUnitType.Star) });
            _grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6, GridUnitType.Star) });
            _grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6, GridUnitType.Star) });
            _grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_textGridHeight, GridUnitType.Absolute) });

            // The three 1* columns share the width equally, which gives the 3x3 button layout that
            // the menu builders fill.
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Rows are 25 units apart on every platform, because the iOS branch below assigns the
            // same value.
            _grid.RowSpacing = 25;
            if (Device.RuntimePlatform == "iOS")
            {
                _grid.RowSpacing = 25;
            }
        }

        /// <summary>
        /// Puts the class schedule button in column 0, row 0. Both constructors call this before
        /// any role menu, and none of the later builders reuse that cell.
        /// </summary>
        private void BuildDefaultMenu()
        {
            var classSchedule = new IconButtonStackLayout("Horaire de cours", "ClassSchedule.png", typeof(ClassSchedule));
            _grid.Children.Add(classSchedule, 0, 0);
        }

        /// <summary>
        /// The parameterless constructor gives the signed-out menu, with class schedule, about us
        /// and login across row 0 and nothing in rows 1 and 2.
        /// </summary>
        public StartMenu()
        {
            _grid = new Grid();
            _logoImage = new Image { Aspect = Aspect.AspectFit, Source = "logo175.png", Margin = new Thickness(0, 40, 0, 40) };

            // Hides the navigation bar, so the logo sits at the top of the page with no bar above
            // it.
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.FromHex("#fff");
            // The grid structure must be built first, because BuildDefaultMenu adds a child at a
            // fixed cell.
            BuildGridStructure();
            BuildDefaultMenu();




            // The login button opens StartPage. A successful sign-in there replaces the main page
            // with a StartMenu built from the user's role.
            var login = new IconButtonStackLayout("S'identifier", "login.png", typeof(StartPage));
            _grid.Children.Add(login, 2, 0);
            var aboutUs = new IconButtonStackLayout("A propos de nous", "aboutus.png", typeof(AboutUs));
            _grid.Children.Add(aboutUs, 1, 0);

            // The logo and grid stack vertically. Padding here is 10/30/10, against 7/20/7 in the
            // role constructor.
            var stackLayout = new StackLayout
            {
                Padding = new Thickness(10, 30, 10, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = {
                    _logoImage,
                    _grid }
            };

            Content = stackLayout;
        }

        /// <summary>
        /// Fills the rest of row 0, all of row 1 and cell (0,2), leaving (1,2) and (2,2) empty. It
        /// is used for both the administrator and the sales executive role.
        /// </summary>
        private void BuildAdminMenu()
        {
            var viewClient = new IconButtonStackLayout("Clients", "group.png", typeof(ClientsList));
            _grid.Children.Add(viewClient, 2, 0);
            var ptSchedule = new IconButtonStackLayout("Horaires Pt", "PersonalTrainingSchedule.png", typeof(PtSchedulePage));
            _grid.Children.Add(ptSchedule, 1, 0);
            var notification = new IconButtonStackLayout("Notifications", "Notifications.png", typeof(Notifications));
            _grid.Children.Add(notification, 0, 1);
            var aboutUs = new IconButtonStackLayout("À propos de nous", "aboutus.png", typeof(AboutUs));
            _grid.Children.Add(aboutUs, 1, 1);
            var qrCode = new IconButtonStackLayout("ACCÈS", "qrcode.png", typeof(QrCodePage));
            _grid.Children.Add(qrCode, 2, 1);
            var logout = new IconButtonStackLayout("Se déconnecter", "logout.png", typeof(Logout));
            _grid.Children.Add(logout, 0, 2);

        }

        /// <summary>
        /// The client menu fills all eight cells other than (0,0), so together with the class
        /// schedule the 3x3 grid is full, ending with logout at (2,2).
        /// </summary>
        private void BuildClientMenu()
        {

            var ptSchedule = new IconButtonStackLayout("Horaires Pt", "PersonalTrainingSchedule.png", typeof(PtSchedulePage));
            _grid.Children.Add(ptSchedule, 1, 0);
            var notification = new IconButtonStackLayout("Notifications", "Notifications.png", typeof(Notifications));
            _grid.Children.Add(notification, 2, 0);
            var fitnessProgram = new IconButtonStackLayout("Programme Sportif", "FitnessProgram.png", typeof(WebViewPageCs));
            _grid.Children.Add(fitnessProgram, 0, 1);
            var membership = new IconButtonStackLayout("Infos de l'abonnement", "MembershipInfo.png", typeof(Membership));
            _grid.Children.Add(membership, 1, 1);
            var aboutUs = new IconButtonStackLayout("À propos de nous", "aboutus.png", typeof(AboutUs));
            _grid.Children.Add(aboutUs, 2, 1);
            var feedback = new IconButtonStackLayout("Commentaires", "feedback.png", typeof(FeedBack));
            _grid.Children.Add(feedback, 0, 2);
            var qrCode = new IconButtonStackLayout("ACCÈS au Gym", "qrcode.png", typeof(QrCodePage));
            _grid.Children.Add(qrCode, 1, 2);
            var logout = new IconButtonStackLayout("Déconnecter", "logout.png", typeof(Logout));
            _grid.Children.Add(logout, 2, 2);

        }

        /// <summary>
        /// Uses the same six cells as the admin menu but has no Clients button. Notifications takes
        /// that place at (2,0), and feedback joins about us and access in row 1.
        /// </summary>
        private void BuildTrainerMenu()
        {
            var ptSchedule = new IconButtonStackLayout("Horaires Pt", "PersonalTrainingSchedule.png", typeof(PtSchedulePage));
            _grid.Children.Add(ptSchedule, 1, 0);
            var notification = new IconButtonStackLayout("Notifications", "Notifications.png", typeof(Notifications));
            _grid.Children.Add(notification, 2, 0);
            var aboutUs = new IconButtonStackLayout("À propos de nous", "aboutus.png", typeof(AboutUs));
            _grid.Children.Add(aboutUs, 0, 1);
            var feedback = new IconButtonStackLayout("Commentaires", "feedback.png", typeof(FeedBack));
            _grid.Children.Add(feedback, 1, 1);
            var qrCode = new IconButtonStackLayout("ACCÈS", "qrcode.png", typeof(QrCodePage));
            _grid.Children.Add(qrCode, 2, 1);
            var logout = new IconButtonStackLayout("Se déconnecter", "logout.png", typeof(Logout));
            _grid.Children.Add(logout, 0, 2);
        }

        /// <summary>
        /// Constructor used after login. Role strings are matched exactly and case-sensitively, so
        /// a null, unknown or differently cased role such as "Client" falls to the default branch
        /// and shows the signed-out buttons.
        /// </summary>
        public StartMenu(string role)
        {
            _grid = new Grid();
            _logoImage = new Image { Aspect = Aspect.AspectFit, Source = "logo175.png", Margin = new Thickness(0, 40, 0, 40) };
            // On iOS the logo's top margin rises from 40 to 50.
            if (Device.RuntimePlatform == "iOS")
            {
                _logoImage.Margin = new Thickness(0, 50, 0, 40);
            }

            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.FromHex("#fff");
            BuildGridStructure();
            BuildDefaultMenu();
            switch (role)
            {
                // The administrator and sales executive roles build the same menu.
                case "administrator":
                    BuildAdminMenu();
                    break;
                case "sales executive":
                    BuildAdminMenu();
                    break;
                case "client":
                    BuildClientMenu();
                    break;
                case "trainer":
                    BuildTrainerMenu();
                    break;
                // The default branch repeats the signed-out layout of the parameterless
                // constructor: login at (2,0) and about us at (1,0).
                default:
                    var login = new IconButtonStackLayout("S'identifier", "login.png", typeof(StartPage));
                    _grid.Children.Add(login, 2, 0);
                    var aboutUs = new IconButtonStackLayout("À propos de nous", "aboutus.png", typeof(AboutUs));
                    _grid.Children.Add(aboutUs, 1, 0);
                    break;
            }

            var stackLayout = new StackLayout
            {
                Padding = new Thickness(7, 20, 7, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = {
                    _logoImage,
                    _grid }
            };

            Content = stackLayout;
        }
    }
}
