namespace App1111.Models
{
    /// <summary>
    /// One site of the gym, as AboutUs lists it.
    /// </summary>
    public class GymLocation
    {
        public string LocationName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string Address { get; set; }
    }
}
