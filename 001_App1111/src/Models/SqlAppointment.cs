/*
 * Carries one class or PT session of a day. It holds booking figures, the trainer's name and image
 * bytes, the location, and flags that say whether a place is booked.
 */
using System;
using System.Collections.Generic;

namespace App1111.Models
{
    /// <summary>
    /// One class or PT session of a day, with what the detail page and the rows show.
    /// </summary>
    public class SqlAppointment
    {
        public int SqlAppointmentId { get; set; }
        public string Subject { get; set; }
        public string Stad { get; set; }
        /// <summary>
        /// Together with ClassCapacity, this gives how full the class is, e.g. 8 of 12.
        /// </summary>
        public int ClassAttendeesNumber { get; set; }
        public int ClassCapacity { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string EmployeeName { get; set; }
        public string Gender { get; set; }
        public byte[] TrainerImage { get; set; }
        public bool IsImageAvailable { get; set; }
        public bool IsPlaceBook { get; set; }
        public bool IsBookedByUser { get; set; }
        /// <summary>
        /// A list of numbers; this code gives them no meaning.
        /// </summary>
        public List<int> RemainingPlaces { get; set; }
        public int IdLocation { get; set; }
        public string Location { get; set; }
        public string Date { get; set; }
        public string FullName { get; set; }
    }
}
