namespace App1111.Models
{
    /// <summary>
    /// A message to the user; IdPt names the PT session it asks to rate, 0 when none.
    /// </summary>
    public class MessageInfo
    {
        public int Id { get; set; }
        public int IdPt { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
