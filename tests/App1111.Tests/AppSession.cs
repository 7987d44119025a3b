using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using ConsoleDevice;
using GymServer;
using Microsoft.AspNetCore.Builder;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App1111.Tests
{
    /// <summary>
    /// The gym server in-process on a free loopback port, fresh from its seed, and the app started
    /// on the console device over a fresh data folder; driven with the commands a person types.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private readonly WebApplication _server;

        public AppSession()
        {
            _server = GymServerHost.Build(new[] { "--urls", "http://127.0.0.1:0" });
            _server.StartAsync().GetAwaiter().GetResult();
            ServerUrl = _server.Urls.First() + "/Data/";
            DataFolder = Path.Combine(Path.GetTempPath(), "app1111-" + Guid.NewGuid().ToString("N"));
            Start();
        }

        public string ServerUrl { get; }
        public string DataFolder { get; }
        public Phone Phone { get; private set; }

        /// <summary>
        /// Starts the app anew on the same data folder, as when the phone restarts it.
        /// </summary>
        public void Start()
        {
            Phone?.Dispose();
            Phone = new Phone(ServerUrl, DataFolder);
            Phone.WaitFor("Horaire de cours");
        }

        public string WaitFor(string text) => Phone.WaitFor(text);

        /// <summary>
        /// Waits until nothing loads and the screen shows text, then returns the screen.
        /// </summary>
        public string Ready(string text)
        {
            var screen = "";
            for (var end = DateTime.Now.AddSeconds(20); DateTime.Now < end; Thread.Sleep(50))
            {
                screen = Phone.Screen;
                // Read twice, so that what the first reading's step queued has run too.
                if (screen.Contains(text) && !screen.Contains("[chargement]"))
                {
                    screen = Phone.Screen;
                    if (screen.Contains(text) && !screen.Contains("[chargement]"))
                    {
                        return screen;
                    }
                }
            }

            throw new TimeoutException("\"" + text + "\" never showed; the screen:\n" + screen);
        }

        /// <summary>
        /// The number of the first element whose text contains label (or is label, when exact).
        /// </summary>
        public int NumberOf(string label, bool exact = false)
        {
            var screen = Ready(label);
            var match = Regex.Matches(screen, @"\[(\d+)\] (.*?)(?=\[\d+\] | \| |\r?$)", RegexOptions.Multiline).Cast<Match>()
                .FirstOrDefault(m => exact ? m.Groups[2].Value.Trim().TrimEnd('•').Trim() == label : m.Groups[2].Value.Contains(label));
            Assert.True(match != null, "no element \"" + label + "\" on the screen:\n" + screen);
            return int.Parse(match.Groups[1].Value);
        }

        public void Tap(string label, bool exact = false) => Phone.Send(NumberOf(label, exact).ToString());

        public void Type(string field, string text) => Phone.Send(NumberOf(field) + " " + text);

        /// <summary>
        /// Answers the dialog that waits with the choice named choice.
        /// </summary>
        public void Answer(string choice)
        {
            var screen = Ready("[?]");
            var match = Regex.Match(screen, @"(\d+)\) " + Regex.Escape(choice) + "( |$)", RegexOptions.Multiline);
            Assert.True(match.Success, "no choice \"" + choice + "\":\n" + screen);
            Phone.Send(match.Groups[1].Value);
        }

        public void SignIn(string userName, string password)
        {
            Tap("S'identifier");
            Type("Nom d'utilisateur", userName);
            Type("Mot de passe", password);
            Ready(userName);
            Tap("S'identifier");
            WaitFor("Vérifié");
        }

        /// <summary>
        /// Taps a day of a calendar on the screen, going to its month first.
        /// </summary>
        public void TapDay(DateTime day)
        {
            var month = day.ToString("MMMM yyyy", new CultureInfo("fr"));
            // "] >" is the calendar's next-month button.
            for (var screen = Ready("] >"); !screen.Contains(month); screen = Ready("] >"))
            {
                Tap(">", true);
                Thread.Sleep(300);
            }

            Tap(day.Day.ToString(), true);
        }

        /// <summary>
        /// A call straight to the gym server, to arrange what a test starts from.
        /// </summary>
        public string Post(string action, Dictionary<string, string> form)
        {
            return new HttpClient().PostAsync(ServerUrl + action, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Stops the gym server, as when the phone loses the network.
        /// </summary>
        public void StopServer() => _server.StopAsync().GetAwaiter().GetResult();

        public string File(string name)
        {
            var path = Path.Combine(DataFolder, name);
            return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : null;
        }

        /// <summary>
        /// The text of a file of the app's, once the app has written some.
        /// </summary>
        public string WrittenFile(string name)
        {
            for (var end = DateTime.Now.AddSeconds(20); DateTime.Now < end; Thread.Sleep(50))
            {
                if (!string.IsNullOrEmpty(File(name)))
                {
                    return File(name);
                }
            }

            throw new TimeoutException(name + " was never written");
        }

        public void Dispose()
        {
            Phone.Dispose();
            _server.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(DataFolder, true);
        }
    }
}
