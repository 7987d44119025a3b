/*
 * Builds a list row that shows Subject, FullName and Date in a padded card. The row's background
 * alternates between two style colors. The choice comes from a static counter that goes up each
 * time a cell is constructed, so the colors follow the order in which cells are created.
 */
using App1111.Helpers;
using Xamarin.Forms;

namespace App1111.Admin
{
    public class PtRowViewAdmin : ViewCell
    {
        /// <summary>
        /// This counter is static, so all PtRowViewAdmin instances share it. It starts at 1, so the
        /// first cell built takes _rowColor.
        /// </summary>
        static public int gridrowindex = 1;
        private readonly Color _rowColor = StyleResource.EvenRowColor;
        private readonly Color _rowColor2 = StyleResource.UnEvenRowColor;

        public PtRowViewAdmin()
        {
            var rowcolr = _rowColor;
            // For example, index 1 is odd and keeps _rowColor (EvenRowColor), index 2 is even and
            // switches to _rowColor2, and index 3 goes back to _rowColor.
            if (gridrowindex % 2 == 0)
                rowcolr = _rowColor2;
            gridrowindex++;

            var nameLabel = new Label { FontFamily = "HelveticaNeue-Medium", FontSize = 18, TextColor = Color.Black };
            // This overload takes the property name as the binding path, which is resolved against
            // the cell's BindingContext.
            nameLabel.SetBinding(Label.TextProperty, "Subject");

            var subLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 12, TextColor = Color.FromHex("#666") };
            subLabel.SetBinding(Label.TextProperty, "FullName");


            var stack2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { subLabel }
            };

            var dayLabel = new Label { FontSize = 12, TextColor = Color.FromHex("#666") };
            dayLabel.SetBinding(Label.TextProperty, "Date");

            var stack3 = new StackLayout
            {
                Padding = new Thickness(10, 0, 0, 0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { nameLabel, stack2, dayLabel }
            };

            var inner = new StackLayout
            {
                BackgroundColor = rowcolr,
                Spacing = 0,
                Padding = new Thickness(10, 5, 10, 5),
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                       stack3
                }
            };

            View = inner;
        }
    }

}
