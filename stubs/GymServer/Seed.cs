// Replacement for the gym's web server (not to be had here): the data it starts from, read from
// data/seed.json. Days are counted from the day the server starts.
namespace GymServer;

public class Seed
{
    public About About { get; set; }
    public List<User> Users { get; set; }
    public List<GymClass> Classes { get; set; }
    public List<Booking> Bookings { get; set; }
    public List<PtSession> PtSessions { get; set; }
    public List<Message> Messages { get; set; }
}

public class About
{
    public string GymName { get; set; }
    public string Description { get; set; }
    public string Website { get; set; }
    public string Facebook { get; set; }
    public string FbUserId { get; set; }
    public string InstaGram { get; set; }
    public string InstaUser { get; set; }
    public string ClientFeedback { get; set; }
    public string Address { get; set; }
    public string Email { get; set; }
    public string PhoneNumber { get; set; }
    public List<byte[]> Photos { get; set; }
    public List<Location> Locations { get; set; }
}

public class Location
{
    public int Id { get; set; }
    public string LocationName { get; set; }
    public string Email { get; set; }
    public string PhoneNumber { get; set; }
    public string Address { get; set; }
}

public class User
{
    public string Id { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
    public string Role { get; set; }
    public string FullName { get; set; }
    public int Number { get; set; }
    public string DefaultLocation { get; set; }
    public int Age { get; set; }
    public string Email { get; set; }
    public string MobileNumber { get; set; }
    public int JoinDay { get; set; }
    public int StartDay { get; set; }
    public int EndDay { get; set; }
    public string SalesExecutiveName { get; set; }
    public string MembershipName { get; set; }
    public int PtLeft { get; set; }
    public decimal Debt { get; set; }
}

public class GymClass
{
    public int Id { get; set; }
    public string Subject { get; set; }
    public int LocationId { get; set; }
    public int Day { get; set; }
    public TimeSpan Start { get; set; }
    public TimeSpan End { get; set; }
    public string TrainerId { get; set; }
    public string Gender { get; set; }
    public int Capacity { get; set; }
    public bool Places { get; set; }
    public byte[] Photo { get; set; }
}

public class Booking
{
    public int ClassId { get; set; }
    public string UserId { get; set; }
    public int Place { get; set; }
}

public class PtSession
{
    public int Id { get; set; }
    public int Day { get; set; }
    public TimeSpan Start { get; set; }
    public TimeSpan End { get; set; }
    public string TrainerId { get; set; }
    public string ClientId { get; set; }
    public string Type { get; set; }
    public string Status { get; set; }
    public int? Rating { get; set; }
}

public class Message
{
    public int Id { get; set; }
    public string UserId { get; set; }
    public int Day { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public int IdPt { get; set; }
}
