/*
 * Builds the list row shown for each class: a subject line, an employee name and a date, all bound
 * to the row's item, beside a tap arrow on a background that alternates between two colors. The
 * constructor picks the color from a static counter that every row instance shares.
 */
using Xamarin.Forms;
using App1111.Helpers;

namespace App1111.Client
{
    internal class ClassRowView : ViewCell
    {
        /// <summary>
        /// Every ClassRowView shares this counter and only increments it, so a row's color follows
        /// the order in which cells are created across all lists, not the item's position in its
        /// own list.
        /// </summary>
        public static int gridRowIndex = 1;

        private readonly Color _rowColor = StyleResource.EvenRowColor;
        private readonly Color _rowColor2 = StyleResource.UnEvenRowColor;

        public ClassRowView()
        {
            var color = _rowColor;
            // The counter starts at 1, so the first cell created gets EvenRowColor (1 % 2 = 1),
            // the second gets UnEvenRowColor and the third gets EvenRowColor again.
            if (gridRowIndex % 2 == 0)
                color = _rowColor2;

            gridRowIndex++;


            var lblSubject = new Label
            {
                FontFamily = "HelveticaNeue-Medium",
                FontSize = 18,
                TextColor = Color.Black
            };

            // These paths resolve against the cell's BindingContext, which is the item the
            // ListView assigns to the row.
            lblSubject.SetBinding(Label.TextProperty, "Subject");

            var lblEmployee = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                TextColor = Color.FromHex("#666")
            };

            lblEmployee.SetBinding(Label.TextProperty, "EmployeeName");

            var stackEmployee = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackEmployee.Children.Add(lblEmployee);

            var lblDate = new Label
            {
                FontSize = 12,
                TextColor = Color.FromHex("#666"),
                Margin = new Thickness(0, 0, 0, 0)
            };

            lblDate.SetBinding(Label.TextProperty, "Date");



            var stackInfo = new StackLayout { Padding = new Thickness(10, 0, 0, 0), Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand };
            stackInfo.Children.Add(lblSubject);
            stackInfo.Children.Add(stackEmployee);
            stackInfo.Children.Add(lblDate);

            var arrowImg = new Image { Source = ImageSource.FromFile("tap.png"), HorizontalOptions = LayoutOptions.End, HeightRequest = 12 };

            var stack = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = color,
                Padding = new Thickness(10, 5, 10, 5),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stack.Children.Add(stackInfo);
            stack.Children.Add(arrowImg);



            View = stack;
        }
    }
}
