/*
 * Carries the gym's profile as fetched from the server: name, description, social and contact
 * details, five images as raw bytes, and a list of its sites.
 */
using System.Collections.Generic;

namespace App1111.Models
{
    public class AboutUsModel
    {
        public string GymName { get; set; }
        public string Description { get; set; }
        public string website { get; set; }
        public string Facebook { get; set; }
        public string FbUserId { get; set; }
        public string InstaGram { get; set; }
        public string InstaUser { get; set; }
        public string ClientFeedback { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Raw image bytes; they are not turned into an ImageSource here.
        /// </summary>
        public byte[] Image1 { get; set; }
        public byte[] Image2 { get; set; }
        public byte[] Image3 { get; set; }
        public byte[] Image4 { get; set; }
        public byte[] Image5 { get; set; }
        public List<GymLocation> Locations { get; set; }
    }
}
