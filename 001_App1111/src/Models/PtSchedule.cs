/*
 * One PT session with its dates and status kept as strings, plus the client and trainer ids.
 */
namespace App1111.Models
{
    public class PtSchedule
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string ClientID { get; set; }
        public string TrainerID { get; set; }
        public string Status { get; set; }
    }
}
