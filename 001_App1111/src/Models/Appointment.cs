using System;
using Telerik.XamarinForms.Input;

namespace App1111.Models
{
    /// <summary>
    /// One class or PT session as the calendars mark it.
    /// </summary>
    public class Appointment : IAppointment
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Title { get; set; }
    }
}
