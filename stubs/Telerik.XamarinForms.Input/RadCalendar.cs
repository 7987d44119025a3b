// Replacement for Telerik's RadCalendar (Telerik UI for Xamarin is not served by any registry
// here): a month calendar built from Xamarin.Forms views, so any screen shows it. A title with the
// month, buttons to the previous and next month (never before MinDate's month), and a button per
// day, marked when an appointment falls on it. Tapping a day selects it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public interface IAppointment
    {
        DateTime StartDate { get; }
        DateTime EndDate { get; }
        string Title { get; }
    }

    public class RadCalendar : ContentView
    {
        private readonly Label _monthLabel = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
        private readonly Button _previousButton = new Button { Text = "<" };
        private readonly Button _nextButton = new Button { Text = ">" };
        private readonly Grid _days = new Grid();
        private DateTime _month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        private DateTime _minDate = DateTime.MinValue;
        private DateTime? _selectedDate;
        private IEnumerable<IAppointment> _appointmentsSource;

        public event EventHandler<ValueChangedEventArgs<object>> SelectionChanged;

        public RadCalendar()
        {
            for (var i = 0; i < 7; i++)
            {
                _days.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            _previousButton.Clicked += (s, e) => ShowMonth(_month.AddMonths(-1));
            _nextButton.Clicked += (s, e) => ShowMonth(_month.AddMonths(1));
            Content = new StackLayout
            {
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _previousButton, _monthLabel, _nextButton } },
                    _days
                }
            };
            ShowMonth(_month);
        }

        public DateTime MinDate
        {
            get { return _minDate; }
            set
            {
                _minDate = value;
                ShowMonth(_month < value ? new DateTime(value.Year, value.Month, 1) : _month);
            }
        }

        /// <summary>
        /// Raises SelectionChanged whenever the value changes, null included.
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                if (_selectedDate == value)
                {
                    return;
                }

                var old = _selectedDate;
                _selectedDate = value;
                SelectionChanged?.Invoke(this, new ValueChangedEventArgs<object>(old, value));
            }
        }

        public IEnumerable<IAppointment> AppointmentsSource
        {
            get { return _appointmentsSource; }
            set
            {
                _appointmentsSource = value;
                ShowMonth(_month);
            }
        }

        public Color GridLinesColor
        {
            get { return _days.BackgroundColor; }
            set { _days.BackgroundColor = value; }
        }

        public double GridLinesWidth
        {
            get { return _days.ColumnSpacing; }
            set
            {
                _days.ColumnSpacing = value;
                _days.RowSpacing = value;
            }
        }

        /// <summary>
        /// Stored but never read in this stub, so it does not change which grid lines appear; in
        /// Telerik's RadCalendar this property picks whether horizontal lines, vertical lines, both
        /// or none are drawn.
        /// </summary>
        public DisplayMode GridLinesDisplayMode { get; set; }

        private void ShowMonth(DateTime month)
        {
            _month = month;
            _monthLabel.Text = month.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
            _previousButton.IsVisible = month > _minDate;
            _days.Children.Clear();
            var marked = new HashSet<DateTime>((_appointmentsSource ?? Enumerable.Empty<IAppointment>()).Select(a => a.StartDate.Date));
            // Weeks start on Monday; a day's column is its place in the week.
            var column = ((int)month.DayOfWeek + 6) % 7;
            var row = 0;
            for (var day = month; day.Month == month.Month; day = day.AddDays(1))
            {
                var date = day;
                var button = new Button { Text = day.Day + (marked.Contains(day) ? " •" : "") };
                button.Clicked += (s, e) => SelectedDate = date;
                _days.Children.Add(button, column, row);
                column = (column + 1) % 7;
                if (column == 0)
                {
                    row++;
                }
            }
        }
    }
}
