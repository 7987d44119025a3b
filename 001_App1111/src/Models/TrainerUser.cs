/*
 * Pairs a trainer's id with the full name shown for it.
 */
namespace App1111.Models
{
    public class TrainerUser
    {
        public string Id { get; set; }
        public string FullName { get; set; }
    }
}
