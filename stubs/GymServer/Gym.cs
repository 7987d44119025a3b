// Replacement for the gym's web server (not to be had here): its rules, over the state in memory.
// Every reply is computed from the seed and from what earlier calls changed.
using System.Globalization;

namespace GymServer;

public class Gym
{
    private static readonly CultureInfo French = new CultureInfo("fr-FR");
    private readonly Seed _data;
    private readonly string _dataFolder;
    private readonly DateTime _today = DateTime.Today;
    private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
    private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
    private readonly List<string> _feedback = new List<string>();

    public Gym(Seed data, string dataFolder)
    {
        _data = data;
        _dataFolder = dataFolder;
    }

    private User Caller(string authString)
    {
        return authString != null && _sessions.TryGetValue(authString, out var id) ? UserById(id) : null;
    }

    private User UserById(string id) => _data.Users.FirstOrDefault(u => u.Id == id);

    private static bool IsStaff(User user) => user.Role == "administrator" || user.Role == "sales executive";

    private DateTime At(int day, TimeSpan time) => _today.AddDays(day) + time;

    private static bool TryParseDate(string text, string format, out DateTime date)
    {
        return DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
    }

    public object AuthenticateUser(string userName, string pass)
    {
        var user = _data.Users.FirstOrDefault(u => u.UserName == userName && u.Password == pass);
        if (user == null)
        {
            return new { IsAuthenticated = false };
        }

        var authString = Guid.NewGuid().ToString("N");
        _sessions[authString] = user.Id;
        return new { IsAuthenticated = true, user.Role, UserId = user.Id, user.Number, user.DefaultLocation, AuthString = authString };
    }

    public bool SetRegToken(string token, string authString, string devType)
    {
        if (string.IsNullOrEmpty(token))
        {
            return false;
        }

        _tokens[token] = Caller(authString)?.Id;
        return true;
    }

    public bool LogOut(string authString, string token)
    {
        if (Caller(authString) == null)
        {
            return false;
        }

        _sessions.Remove(authString);
        if (token != null)
        {
            _tokens.Remove(token);
        }

        return true;
    }

    public object GetClientsList(string authString)
    {
        var caller = Caller(authString);
        if (caller == null || !(IsStaff(caller) || caller.Role == "trainer"))
        {
            return new object[0];
        }

        return _data.Users.Where(u => u.Role == "client").Select(u => new
        {
            ClientID = u.Id,
            u.FullName,
            u.Age,
            u.Email,
            u.MobileNumber,
            StartDate = _today.AddDays(u.StartDay),
            EndDate = _today.AddDays(u.EndDay),
            JoinDate = _today.AddDays(u.JoinDay),
            u.SalesExecutiveName,
            u.MembershipName
        }).ToList();
    }

    public object PopulateScheduleClasses()
    {
        return _data.Classes.Select(c => new { StartDate = At(c.Day, c.Start), EndDate = At(c.Day, c.End), Title = c.Subject }).ToList();
    }

    public object GetListEventsPerDay(string date, string authString)
    {
        if (!TryParseDate(date, "dd/MM/yyyy", out var day))
        {
            return new object[0];
        }

        var caller = Caller(authString);
        return _data.Classes.Where(c => At(c.Day, c.Start).Date == day).OrderBy(c => c.Start).Select(c =>
        {
            var bookings = _data.Bookings.Where(b => b.ClassId == c.Id).ToList();
            var location = _data.About.Locations.First(l => l.Id == c.LocationId);
            var start = At(c.Day, c.Start);
            return new
            {
                SqlAppointmentId = c.Id,
                c.Subject,
                Stad = location.LocationName,
                ClassAttendeesNumber = bookings.Count,
                ClassCapacity = c.Capacity,
                Start = start,
                End = At(c.Day, c.End),
                EmployeeName = UserById(c.TrainerId)?.FullName,
                c.Gender,
                IsImageAvailable = c.Photo != null,
                IsPlaceBook = c.Places,
                IsBookedByUser = caller != null && bookings.Any(b => b.UserId == caller.Id),
                RemainingPlaces = c.Places
                    ? Enumerable.Range(1, c.Capacity).Where(p => bookings.All(b => b.Place != p)).ToList()
                    : new List<int>(),
                IdLocation = c.LocationId,
                Location = location.LocationName,
                Date = start.ToString("dddd d MMMM yyyy, HH:mm", French) + " - " + c.End.ToString(@"hh\:mm")
            };
        }).ToList();
    }

    public byte[] GetImage(int classId) => _data.Classes.FirstOrDefault(c => c.Id == classId)?.Photo;

    public object PerformBooking(string authString, string classId, string position)
    {
        var caller = Caller(authString);
        var gymClass = _data.Classes.FirstOrDefault(c => c.Id.ToString() == classId);
        if (caller == null)
        {
            return Refused("Veuillez vous connecter d'abord");
        }

        if (gymClass == null)
        {
            return Refused("Cours introuvable");
        }

        var bookings = _data.Bookings.Where(b => b.ClassId == gymClass.Id).ToList();
        if (At(gymClass.Day, gymClass.Start) <= DateTime.Now)
        {
            return Refused("Le cours a déjà commencé");
        }

        if (bookings.Any(b => b.UserId == caller.Id))
        {
            return Refused("Vous avez déjà réservé ce cours");
        }

        if (bookings.Count >= gymClass.Capacity)
        {
            return Refused("Le cours est complet");
        }

        var place = 0;
        if (gymClass.Places)
        {
            if (!int.TryParse(position, out place) || place < 1 || place > gymClass.Capacity)
            {
                return Refused("Veuillez choisir une place");
            }

            if (bookings.Any(b => b.Place == place))
            {
                return Refused("Cette place est déjà prise");
            }
        }

        _data.Bookings.Add(new Booking { ClassId = gymClass.Id, UserId = caller.Id, Place = place });
        return new { Result = true };
    }

    public object CancelBooking(string authString, string classId)
    {
        var caller = Caller(authString);
        var booking = caller == null ? null : _data.Bookings.FirstOrDefault(b => b.ClassId.ToString() == classId && b.UserId == caller.Id);
        if (booking == null)
        {
            return Refused("Aucune réservation à annuler");
        }

        _data.Bookings.Remove(booking);
        return new { Result = true };
    }

    private static object Refused(string reason) => new { Result = false, Reason = reason };

    /// <summary>
    /// The caller's sessions that are not cancelled: a client's and a trainer's own, every one for
    /// the staff.
    /// </summary>
    private IEnumerable<PtSession> SessionsOf(User caller)
    {
        if (caller == null)
        {
            return Enumerable.Empty<PtSession>();
        }

        return _data.PtSessions.Where(s => s.Status != "ANNULÉ"
            && (IsStaff(caller) || s.ClientId == caller.Id || s.TrainerId == caller.Id));
    }

    public object GetPtSessionsList(string authString)
    {
        return SessionsOf(Caller(authString))
            .Select(s => new { StartDate = At(s.Day, s.Start), EndDate = At(s.Day, s.End), Title = s.Type.ToUpper() }).ToList();
    }

    public object GetListPtPerDay(string date, string authString)
    {
        if (!TryParseDate(date, "dd/MM/yyyy", out var day))
        {
            return new object[0];
        }

        var caller = Caller(authString);
        return SessionsOf(caller).Where(s => _today.AddDays(s.Day) == day).OrderBy(s => s.Start).Select(s => new
        {
            SqlAppointmentId = s.Id,
            Subject = s.Type.ToUpper() + " - " + s.Status,
            FullName = caller.Id == s.ClientId ? UserById(s.TrainerId).FullName
                : caller.Id == s.TrainerId ? UserById(s.ClientId).FullName
                : UserById(s.ClientId).FullName + " avec " + UserById(s.TrainerId).FullName,
            Date = s.Start.ToString(@"hh\:mm") + " - " + s.End.ToString(@"hh\:mm"),
            Start = At(s.Day, s.Start),
            End = At(s.Day, s.End)
        }).ToList();
    }

    private bool IsBusy(string trainerId, DateTime start, DateTime end)
    {
        return _data.PtSessions.Any(s => s.TrainerId == trainerId && s.Status != "ANNULÉ"
            && At(s.Day, s.Start) < end && start < At(s.Day, s.End));
    }

    public object GetAvailableTrainers(string authString, string startDate, string endDate)
    {
        if (Caller(authString) == null
            || !TryParseDate(startDate, "dd/MM/yyyy HH:mm:ss", out var start)
            || !TryParseDate(endDate, "dd/MM/yyyy HH:mm:ss", out var end))
        {
            return new object[0];
        }

        return _data.Users.Where(u => u.Role == "trainer" && !IsBusy(u.Id, start, end))
            .Select(u => new { u.Id, u.FullName }).ToList();
    }

    public string AddPtSessions(string authString, string startDate, string endDate, string trainerId, string clientId, string type)
    {
        var caller = Caller(authString);
        var trainer = UserById(trainerId ?? "");
        var client = UserById(clientId ?? "");
        if (caller == null || trainer?.Role != "trainer" || client?.Role != "client" || (type != "pt" && type != "fa")
            || (caller.Role == "client" && caller.Id != client.Id)
            || (caller.Role == "trainer" && caller.Id != trainer.Id)
            || !TryParseDate(startDate, "dd/MM/yyyy HH:mm:ss", out var start)
            || !TryParseDate(endDate, "dd/MM/yyyy HH:mm:ss", out var end)
            || start >= end)
        {
            return "false";
        }

        if (_today.AddDays(client.EndDay) < _today)
        {
            return "exp";
        }

        if (client.Debt > 0)
        {
            return "debt";
        }

        if (type == "pt" && client.PtLeft <= 0)
        {
            return "nopt";
        }

        if (IsBusy(trainer.Id, start, end))
        {
            return "false";
        }

        if (type == "pt")
        {
            client.PtLeft--;
        }

        _data.PtSessions.Add(new PtSession
        {
            Id = _data.PtSessions.Select(s => s.Id).DefaultIfEmpty().Max() + 1,
            Day = (start.Date - _today).Days,
            Start = start.TimeOfDay,
            End = end.TimeOfDay,
            TrainerId = trainer.Id,
            ClientId = client.Id,
            Type = type,
            Status = "PROGRAMMÉ"
        });
        return "true";
    }

    public string UpdatePtSession(string authString, string cmdParam)
    {
        var caller = Caller(authString);
        var parts = (cmdParam ?? "").Split(';');
        var session = parts.Length == 2 ? _data.PtSessions.FirstOrDefault(s => s.Id.ToString() == parts[0]) : null;
        if (caller == null || session == null || session.Status != "PROGRAMMÉ"
            || !(IsStaff(caller) || caller.Id == session.TrainerId))
        {
            return "false";
        }

        if (parts[1] == "TERMINÉ")
        {
            _data.Messages.Add(new Message
            {
                Id = _data.Messages.Select(m => m.Id).DefaultIfEmpty().Max() + 1,
                UserId = session.ClientId,
                Title = "Évaluez votre session " + session.Type.ToUpper(),
                Description = "Votre session du " + At(session.Day, session.Start).ToString("dd/MM/yyyy HH:mm")
                    + " avec " + UserById(session.TrainerId).FullName + " est terminée. Merci de la noter.",
                IdPt = session.Id
            });
        }
        else if (parts[1] == "ANNULÉ")
        {
            if (session.Type == "pt")
            {
                UserById(session.ClientId).PtLeft++;
            }
        }
        else
        {
            return "false";
        }

        session.Status = parts[1];
        return "true";
    }

    public object GetMembershipInfo(string authString)
    {
        var caller = Caller(authString);
        if (caller == null)
        {
            return new { };
        }

        return new
        {
            caller.MembershipName,
            StartDate = _today.AddDays(caller.StartDay),
            EndDate = _today.AddDays(caller.EndDay),
            caller.PtLeft,
            caller.Debt
        };
    }

    public object GetUserMessages(string authString)
    {
        var caller = Caller(authString);
        return _data.Messages.Where(m => m.UserId == caller?.Id).OrderByDescending(m => m.Day).ThenByDescending(m => m.Id)
            .Select(m => new { m.Id, m.IdPt, m.Title, m.Description }).ToList();
    }

    public string SetPtRating(string authString, string msgId, string rating, string idPt)
    {
        var caller = Caller(authString);
        var session = _data.PtSessions.FirstOrDefault(s => s.Id.ToString() == idPt);
        var message = _data.Messages.FirstOrDefault(m => m.Id.ToString() == msgId);
        if (caller == null || session == null || session.ClientId != caller.Id || session.Status != "TERMINÉ"
            || message?.UserId != caller.Id || !int.TryParse(rating, out var stars) || stars < 1 || stars > 5)
        {
            return "0";
        }

        if (session.Rating != null)
        {
            return "1";
        }

        session.Rating = stars;
        return "2";
    }

    public bool SubmitRegistration(string authString, string feedbackMsg)
    {
        if (Caller(authString) == null || string.IsNullOrWhiteSpace(feedbackMsg))
        {
            return false;
        }

        _feedback.Add(feedbackMsg);
        return true;
    }

    public object GetAboutUs()
    {
        var about = _data.About;
        var photos = about.Photos ?? new List<byte[]>();
        return new
        {
            about.GymName,
            about.Description,
            website = about.Website,
            about.Facebook,
            about.FbUserId,
            about.InstaGram,
            about.InstaUser,
            about.ClientFeedback,
            about.Address,
            about.Email,
            about.PhoneNumber,
            Image1 = photos.ElementAtOrDefault(0),
            Image2 = photos.ElementAtOrDefault(1),
            Image3 = photos.ElementAtOrDefault(2),
            Image4 = photos.ElementAtOrDefault(3),
            Image5 = photos.ElementAtOrDefault(4),
            about.Locations
        };
    }

    /// <summary>
    /// The signed-in client's programme, data/programmes/&lt;user id&gt;.pdf, or null.
    /// </summary>
    public byte[] GetPtPdf(string authString)
    {
        var caller = Caller(authString);
        var path = caller == null ? null : Path.Combine(_dataFolder, "programmes", caller.Id + ".pdf");
        return path != null && File.Exists(path) ? File.ReadAllBytes(path) : null;
    }
}
