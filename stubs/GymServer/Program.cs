// Replacement for the gym's web server (not to be had here): the actions the app calls under /Data/,
// served by ASP.NET Core from the state of one Gym. `dotnet run --project stubs/GymServer` listens on
// http://127.0.0.1:5080 unless --urls says otherwise; --data names the folder of seed.json.
using System.Text.Json;
using GymServer;
using Microsoft.AspNetCore.Http.Json;

GymServerHost.Build(args).Run();

namespace GymServer
{
    public static class GymServerHost
    {
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }

            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.Configure<JsonOptions>(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var dataFolder = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data");
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(dataFolder, "seed.json")),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            var gym = new Gym(seed, dataFolder);
            var app = builder.Build();

            // Each action reads its form and answers under one lock, so calls see each other's changes
            // in order.
            void Post(string action, Func<IFormCollection, object> handler)
            {
                app.MapPost("/Data/" + action, async (HttpRequest request) =>
                {
                    var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
                    lock (gym)
                    {
                        return Results.Json(handler(form));
                    }
                });
            }

            Post("AuthenticateUser", f => gym.AuthenticateUser(f["userName"], f["pass"]));
            Post("SetRegToken", f => gym.SetRegToken(f["token"], f["authString"], f["devType"]));
            Post("LogOut", f => gym.LogOut(f["authString"], f["token"]));
            Post("GetClientsList", f => gym.GetClientsList(f["authString"]));
            Post("GetListEventsPerDay", f => gym.GetListEventsPerDay(f["date"], f["authString"]));
            Post("PerformBooking", f => gym.PerformBooking(f["authString"], f["classId"], f["positon"]));
            Post("CancelBooking", f => gym.CancelBooking(f["authString"], f["classId"]));
            Post("GetPtSessionsList", f => gym.GetPtSessionsList(f["authString"]));
            Post("GetListPtPerDay", f => gym.GetListPtPerDay(f["date"], f["authString"]));
            Post("GetAvailableTrainers", f => gym.GetAvailableTrainers(f["authString"], f["startDate"], f["endDate"]));
            Post("AddPtSessions", f => gym.AddPtSessions(f["authString"], f["startDate"], f["endDate"], f["trainerId"], f["clientId"], f["type"]));
            Post("UpdatePtSession", f => gym.UpdatePtSession(f["authString"], f["cmdParam"]));
            Post("GetMembershipInfo", f => gym.GetMembershipInfo(f["authString"]));
            Post("GetUserMessages", f => gym.GetUserMessages(f["authString"]));
            Post("SetPtRating", f => gym.SetPtRating(f["authString"], f["msgId"], f["rating"], f["idPt"]));
            Post("SubmitRegistration", f => gym.SubmitRegistration(f["authString"], f["feedbackMsg"]));
            Post("GetAboutUs", f => gym.GetAboutUs());

            app.MapGet("/Data/PopulateScheduleClasses", () =>
            {
                lock (gym)
                {
                    return Results.Json(gym.PopulateScheduleClasses());
                }
            });
            app.MapGet("/Data/GetImage", (int sqlApointmentId) =>
            {
                lock (gym)
                {
                    var photo = gym.GetImage(sqlApointmentId);
                    return photo == null ? Results.NotFound() : Results.File(photo, "image/png");
                }
            });
            app.MapGet("/Data/getPtPDF", (string authString) =>
            {
                lock (gym)
                {
                    var pdf = gym.GetPtPdf(authString);
                    return pdf == null ? Results.NotFound() : Results.File(pdf, "application/pdf");
                }
            });
            return app;
        }
    }
}
