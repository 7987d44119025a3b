namespace App1111.Models
{
    /// <summary>
    /// The signed-in user as the server returns it and as Auth.txt keeps it. Role is null when
    /// signed out.
    /// </summary>
    public class MobUser
    {
        public bool IsAuthenticated { get; set; }
        public string Role { get; set; }
        public string UserId { get; set; }
        public int Number { get; set; }
        public string DefaultLocation { get; set; }
        /// <summary>
        /// The session key handed out at sign-in and sent with every request.
        /// </summary>
        public string AuthString { get; set; }
    }
}
