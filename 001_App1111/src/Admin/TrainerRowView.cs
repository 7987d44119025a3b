/*
 * Builds a list row that shows only the bound item's FullName, in a single medium-weight label
 * with a 10-unit margin inside a horizontal stack.
 */
using App1111.Models;
using Xamarin.Forms;

namespace App1111.Admin
{
    class TrainerRowView : ViewCell
    {
        public TrainerRowView()
        {

            var name = new Label
            {
                FontFamily = "HelveticaNeue-Medium",
                FontSize = 16,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = 10

            };
            name.SetBinding(Label.TextProperty, new Binding("FullName"));
           
            var namestack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                Children = { name }
            };

         

            View = namestack;
        }
    }


}
