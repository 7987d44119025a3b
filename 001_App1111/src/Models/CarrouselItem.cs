using Xamarin.Forms;

namespace App1111.Models
{
    /// <summary>
    /// One photo of the AboutUs carousel.
    /// </summary>
    public class CarrouselItem
    {
        public ImageSource Photo { get; set; }
        public ImageSource ImageUrl { get; set; }
    }
}
