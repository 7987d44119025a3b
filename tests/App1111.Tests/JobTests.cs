/*
 * Runs each job of the app end to end through AppSession. Every test starts a fresh gym server
 * from its seed and a fresh app over an empty data folder, then taps, types and answers dialogs by
 * their on-screen labels and checks the screen text or the files the app writes. Days are offsets
 * from Today, as the seed counts its days from the day the server starts. OpenYoga and
 * FinishMariesSession are shared steps, and the second sets up its starting state by calling the
 * server directly instead of going through the screens. Tests run one at a time, because
 * AppSession's assembly turns off parallel runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace App1111.Tests
{
    /// <summary>
    /// One test a job of the app, run as a person runs it on the phone.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// This is read once, when the class is first used, and every TapDay target and expected
        /// date is an offset from it.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today;

        [Fact]
        public void StartShowsTheSavedRolesMenuAndRegistersThePushToken()
        {
            using (var app = new AppSession())
            {
                var screen = app.Ready("S'identifier");
                Assert.DoesNotContain("Déconnecter", screen);
                // This is checked before any sign-in, because the push token is handed over as
                // soon as the app subscribes. The token is a Guid in "N" form, which is 32
                // lowercase hex digits.
                Assert.Matches("^[0-9a-f]{32}$", app.WrittenFile("token.txt"));

                app.SignIn("karim", "karim1");
                // Restarting on the same data folder must bring back the signed-in user, so the
                // menu shown afterwards is Karim's, which has no Programme Sportif entry.
                app.Start();
                screen = app.Ready("Se déconnecter");
                Assert.Contains("Commentaires", screen);
                Assert.DoesNotContain("S'identifier", screen);
                Assert.DoesNotContain("Programme Sportif", screen);
            }
        }

        [Fact]
        public void SignInSavesTheUserAndShowsTheMenuForTheRole()
        {
            using (var app = new AppSession())
            {
                // The token is read before signing in, so the later check proves that signing in
                // leaves the saved token as it was.
                var token = app.WrittenFile("token.txt");
                app.SignIn("marie", "marie1");
                app.Ready("Programme Sportif");
                Assert.Contains("\"UserId\":\"c1\"", app.File("Auth.txt"));
                Assert.Equal(token, app.File("token.txt"));
            }
        }

        [Fact]
        public void ClassScheduleOpensADaysClassesByLocationOrTheOnlyClass()
        {
            using (var app = new AppSession())
            {
                app.Tap("Horaire de cours");
                app.TapDay(Today.AddDays(1));
                var screen = app.Ready("Yoga");
                // Tomorrow has classes at two locations. With no one signed in, the first tab,
                // Centre, is current (marked *) and lists Yoga and Spinning, and Boxe is reached
                // under Nord.
                Assert.Contains("Onglets : [1] Centre * | [2] Nord", screen);
                Assert.Contains("Spinning", screen);
                app.Tap("Nord");
                app.Tap("Boxe");
                app.Ready("Nom du formateur: Karim Haddad");

                app.Phone.Send("b");
                app.Phone.Send("b");
                // On the third day the class details show as soon as the day is tapped, with no
                // class to pick. This is the only-class case named in the test.
                app.TapDay(Today.AddDays(3));
                Assert.Contains("Pilates", app.Ready("Nom du formateur: Sofia Rossi"));

                // Signed in, the tab of the user's own location is the current one.
                app.Phone.Send("b");
                app.Phone.Send("b");
                app.SignIn("lea", "lea1");
                app.Tap("Horaire de cours");
                app.TapDay(Today.AddDays(1));
                Assert.Contains("Onglets : [1] Centre | [2] Nord *", app.Ready("Boxe"));
            }
        }

        [Fact]
        public void ClassDetailsBookAndCancelAClass()
        {
            using (var app = new AppSession())
            {
                app.SignIn("marie", "marie1");
                OpenYoga(app);
                // Before booking, one of the ten places is taken. Dropping \r lets the label and
                // the count match across the line break whatever the line ending is.
                Assert.Contains("Places disponibles\n1/10", app.Ready("Reserve maintenant").Replace("\r", ""));
                app.Tap("Reserve maintenant");
                app.WaitFor("Réservation terminée");

                OpenYoga(app);
                // Marie's booking raises the count to 2/10, and the page now offers Annuler
                // instead of booking.
                Assert.Contains("2/10", app.Ready("Annuler"));
                app.Tap("Annuler");
                app.Answer("Oui");
                app.WaitFor("Annuler terminé");
                OpenYoga(app);
                // After the cancel, the class can be booked again.
                app.Ready("Reserve maintenant");

                // With the server stopped the booking call fails, and the app must show its error
                // alert.
                app.StopServer();
                app.Tap("Reserve maintenant");
                app.WaitFor("[alerte] Un erreur est survenue, veuillez réessayer plus tard");
            }
        }

        /// <summary>
        /// The booking test uses this three times, so each of its checks sees the class as the
        /// server holds it at that moment.
        /// </summary>
        internal static void OpenYoga(AppSession app)
        {
            app.Tap("Horaire de cours");
            app.TapDay(Today.AddDays(1));
            app.Tap("Yoga");
        }

        [Fact]
        public void AboutUsShowsTheGymItsLocationsPhotosAndLinks()
        {
            using (var app = new AppSession())
            {
                app.Tap("propos de nous");
                var screen = app.Ready("Club Forme Plus");
                Assert.Contains("Carrousel : <image>  <image>", screen);
                Assert.Contains("Adresse: 5 avenue du Parc, Villeurbanne", screen);
                app.Tap("Facebook");
                // Links are checked through the "[ouvre]" line the console device prints when the
                // app opens one.
                app.WaitFor("[ouvre] fb://page/100200300");
                app.Tap("Instagram");
                app.WaitFor("[ouvre] instagram://user/?username=formeplus");
            }
        }

        [Fact]
        public void ClientsListsEveryClientAndSearchesByNameBeyondThreeLetters()
        {
            using (var app = new AppSession())
            {
                app.SignIn("admin", "admin1");
                app.Tap("Clients");
                var screen = app.Ready("Thomas Petit");
                Assert.Contains("Marie Dubois", screen);
                Assert.Contains("Adhésion: Annuel Premium", screen);

                // Three letters do not filter, so after "Dub" Thomas Petit still shows. Four
                // letters do filter, and case is ignored, so "dubo" leaves only Marie Dubois.
                app.Type("recherche", "Dub");
                Assert.Contains("Thomas Petit", app.Ready("[recherche : Dub]"));
                app.Type("recherche", "dubo");
                screen = app.Ready("[recherche : dubo]");
                Assert.Contains("Marie Dubois", screen);
                Assert.DoesNotContain("Thomas Petit", screen);
            }
        }

        [Fact]
        public void PtScheduleListsADaysSessionsAndTheTrainerMarksOneDone()
        {
            using (var app = new AppSession())
            {
                app.SignIn("karim", "karim1");
                app.Tap("Horaires Pt");
                app.TapDay(Today.AddDays(2));
                // Karim sees Marie's scheduled session on the second day. Choosing Terminée in the
                // status dialog must change its label to PT - TERMINÉ.
                app.Tap("PT - PROGRAMMÉ");
                app.Answer("Terminée");
                app.WaitFor("[alerte] Terminé");
                app.Ready("PT - TERMINÉ  Marie Dubois");
            }
        }

        [Fact]
        public void AddingAPtSessionPutsItOnTheCalendar()
        {
            using (var app = new AppSession())
            {
                app.SignIn("marie", "marie1");
                app.Tap("Horaires Pt");
                app.TapDay(Today.AddDays(5));
                app.Ready("Aucune session pour cette journée");
                app.Tap("Ajouter une session");
                app.Answer("PT");
                // Typing 16:00 into the field that shows 17:00 gives a session from 16:00 to
                // 17:00, as the later check expects.
                app.Type("17:00", "16:00");
                app.Tap("Vérifier les formateurs disponibles");
                app.Tap("Karim Haddad");
                app.Tap("ajouter la session PT");
                app.WaitFor("[alerte] Terminé");
                var screen = app.Ready("PT - PROGRAMMÉ  Karim Haddad  16:00 - 17:00");
                // The calendar adds " •" to each day that holds an appointment, so this proves the
                // new session reached the calendar's appointments.
                Assert.Contains("] " + Today.AddDays(5).Day + " •", screen);
            }
        }

        /// <summary>
        /// Karim ends Marie's first PT session, which leaves her a message asking to rate it.
        /// </summary>
        internal static void FinishMariesSession(AppSession app)
        {
            // This step goes straight to the server as Karim. The host sets no JSON naming policy,
            // so the reply keeps the C# property names and the key is exactly AuthString.
            var trainer = Newtonsoft.Json.Linq.JObject.Parse(app.Post("AuthenticateUser",
                new Dictionary<string, string> { { "userName", "karim" }, { "pass", "karim1" } }));
            // Marking session 1 TERMINÉ is what leaves Marie the message asking her to rate it.
            app.Post("UpdatePtSession", new Dictionary<string, string>
                { { "authString", (string)trainer["AuthString"] }, { "cmdParam", "1;TERMINÉ" } });
            app.SignIn("marie", "marie1");
            app.Tap("Notifications");
            app.Tap("Évaluez votre session PT");
        }

        [Fact]
        public void NotificationsListTheMessagesAndOpenTheRatingOfAPt()
        {
            using (var app = new AppSession())
            {
                FinishMariesSession(app);
                var screen = app.Ready("Comment évaluez-vous votre expérience?");
                Assert.Contains("== Veuillez évaluer votre PT ==", screen);
                Assert.Contains("avec Karim Haddad est terminée", screen);
            }
        }

        [Fact]
        public void RatingAPtSendsTheChosenStars()
        {
            using (var app = new AppSession())
            {
                FinishMariesSession(app);
                app.Ready("Submit");
                // The stars have consecutive element numbers, so the first star's number plus 3 is
                // the fourth star. Tapping it selects four stars, and all four then show
                // starYellow.png.
                app.Phone.Send((app.NumberOf("starWhite.png") + 3).ToString());
                Assert.Equal(4, Regex.Matches(app.Ready("starYellow.png"), "starYellow.png").Count);
                app.Tap("Submit");
                app.WaitFor("[alerte] Merci");
                app.Ready("Programme Sportif");
            }
        }

        [Fact]
        public void MembershipShowsTheServersFigures()
        {
            using (var app = new AppSession())
            {
                app.SignIn("julien", "julien1");
                app.Tap("Infos de l'abonnement");
                // The app shows the figures in French form: a decimal comma for the amount owed,
                // and dd/MM/yyyy for an end date 120 days after today.
                var screen = app.Ready("Montant dû: 150,00");
                Assert.Contains("Abonnement: Semestriel", screen);
                Assert.Contains("Sessions PT restantes: 3", screen);
                Assert.Contains("Date de fin: " + Today.AddDays(120).ToString("dd/MM/yyyy"), screen);
            }
        }

        [Fact]
        public void FitnessProgrammeOpensTheProgrammeViewer()
        {
            using (var app = new AppSession())
            {
                app.SignIn("marie", "marie1");
                app.Tap("Programme Sportif");
                app.Ready("Page web : FitnessProgSolmeNo.pdf");
            }
        }

        [Fact]
        public void FeedbackIsSent()
        {
            using (var app = new AppSession())
            {
                app.SignIn("marie", "marie1");
                app.Tap("Commentaires");
                // The feedback editor is the element whose text contains a brace, because the
                // console shows an editor's text between { and }.
                app.Type("{", "Très bonne salle");
                app.Ready("{Très bonne salle}");
                app.Tap("Proposer");
                app.WaitFor("[alerte] Merci");
                app.Ready("Programme Sportif");
            }
        }

        [Fact]
        public async Task AccessCodeEncodesTheDateAndTheUsersNumber()
        {
            using (var app = new AppSession())
            {
                app.SignIn("marie", "marie1");
                app.Tap("ACCÈS au Gym");
                app.Ready("<image>");
                var now = DateTime.Now;
                // The view is read on the app's UI thread through Phone.Invoke. Its source is the
                // BMP stream that the barcode view draws when the image is read.
                var source = app.Phone.Invoke(() =>
                    ((StackLayout)((ContentPage)app.Phone.CurrentPage).Content).Children.OfType<ZXingBarcodeImageView>().Single().Source);
                var bmp = new MemoryStream();
                (await ((StreamImageSource)source).Stream(CancellationToken.None)).CopyTo(bmp);
                var bytes = bmp.ToArray();
                // These offsets follow that BMP layout: the width is at byte 18, the height is at
                // byte 22 and stored negative for top-down rows, and the BGRA pixels start at byte
                // 54.
                var width = BitConverter.ToInt32(bytes, 18);
                var height = -BitConverter.ToInt32(bytes, 22);
                var luminance = new RGBLuminanceSource(bytes.Skip(54).ToArray(), width, height, RGBLuminanceSource.BitmapFormat.BGRA32);
                var text = new BarcodeReaderGeneric().Decode(luminance).Text;
                Assert.Equal(300, width);
                // For example, on 14 March at 10:30 the expected text is "9" + 17 + "3001" + 3,
                // which is 91730013. Because hour / 3 is integer division, the last part changes
                // only every three hours.
                Assert.Equal("9" + (now.Month + now.Day) + "3001" + now.Hour / 3, text);
            }
        }

        [Fact]
        public void SignOutClearsTheSavedUser()
        {
            using (var app = new AppSession())
            {
                app.SignIn("marie", "marie1");
                app.Tap("Déconnecter");
                app.Answer("Oui");
                app.WaitFor("[alerte] Terminé");
                app.Ready("S'identifier");
                // The expected value is an empty string, not null. File gives null only for a
                // missing file, so Auth.txt must still exist and be empty.
                Assert.Equal("", app.File("Auth.txt"));
            }
        }
    }
}
