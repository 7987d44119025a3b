using Telerik.XamarinForms.Input;

namespace App1111.Helpers
{
    /// <summary>
    /// The calendar of the class and PT schedules.
    /// </summary>
    public class CustomCalendar : RadCalendar
    {
    }
}
