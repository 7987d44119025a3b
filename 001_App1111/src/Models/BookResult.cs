/*
 * Reports whether a booking request worked, with a text reason.
 */
namespace App1111.Models
{
    public class BookResult
    {
        public bool Result { get; set; }
        public string Reason { get; set; }
    }
}
