/*
 * Builds one list row that shows a client as a white card of text lines. Each label is bound by
 * property name to the row's BindingContext, which the ListView sets to the item being shown. The
 * lines run top to bottom: name and age, email and mobile number, start and end dates, join date
 * and sales executive, and finally the membership name on a line of its own.
 */
using App1111.Models;
using Xamarin.Forms;

namespace App1111.Admin
{
    /// <summary>
    /// Used as the ItemTemplate of the ListView in ClientsList. The ListView creates this cell for
    /// each row and gives it its item as the BindingContext.
    /// </summary>
    public class ClientRowView : ViewCell
    {
        public ClientRowView()
        {
            var name = new Label
            {
                FontFamily = "HelveticaNeue-Medium",
                FontSize = 16,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // The binding path is a plain string that is looked up on the bound item when the cell
            // runs, so a renamed property is not caught when the code compiles.
            name.SetBinding(Label.TextProperty, new Binding("FullName"));

            var age = new Label
            {
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // The value fills {0}, so an Age of 30 shows as "Age: 30".
            age.SetBinding(Label.TextProperty, new Binding("Age", stringFormat: "Age: {0}"));

            // Both labels use an expanding option, StartAndExpand for the name and EndAndExpand
            // for the age, so the horizontal row pushes the name to the left edge and the age to
            // the right edge.
            var namestack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { name, age }
            };

            var email = new Label
            {
               
                TextColor = Color.Black,
                FontSize = 12

            };
            email.SetBinding(Label.TextProperty, new Binding("Email"));

            var mob = new Label
            {
               
                TextColor = Color.Black,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            mob.SetBinding(Label.TextProperty, new Binding("MobileNumber"));

            var mobstack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { email, mob }
            };

            var startdate = new Label
            {
                
                TextColor = Color.Black,
                FontSize = 12
            };
            // Whatever text form the bound value has goes into {0}, so how the date looks depends
            // on the type of StartDate and on the current culture.
            startdate.SetBinding(Label.TextProperty, new Binding("StartDate", stringFormat: "Début: {0}"));

            var enddate = new Label
            {TextColor = Color.Black,
                FontSize = 12
            };
            enddate.SetBinding(Label.TextProperty, new Binding("EndDate", stringFormat: "Fin: {0}"));
            var datestack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { startdate, enddate }
            };

            var emp = new Label
            {TextColor = Color.Black,
                FontSize = 12
            };
            emp.SetBinding(Label.TextProperty, new Binding("SalesExecutiveName", stringFormat: "par {0}"));

            var date = new Label
            {TextColor = Color.Black,
                FontSize = 12
            };
            date.SetBinding(Label.TextProperty, new Binding("JoinDate", stringFormat: "Inscrit le {0}"));

            var duration = new Label
            {
                
                TextColor = Color.Black,
                FontSize = 12
            };
            // This label is not added to any horizontal row. It is listed last in the inner stack,
            // so it appears on its own line under the join date.
            duration.SetBinding(Label.TextProperty, new Binding("MembershipName", stringFormat: "Adhésion: {0}"));

            // Despite its name, this row holds the join date and the sales executive. The
            // membership label goes elsewhere.
            var durationstack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { date, emp }
            };

            // With Spacing 0 the lines sit flush against each other, and only the padding
            // separates them from the card's edges. The order of Children sets the top-to-bottom
            // order of the lines.
            var inner = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 5, 10, 5),
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                   namestack, mobstack, datestack,durationstack,duration


                }
            };

             // Setting View is what gives the cell its visible content. Without it the row would
             // be blank.
             View = inner;
        }
    }

}
