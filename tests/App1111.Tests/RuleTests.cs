/*
 * xUnit tests that drive the app through an AppSession by tapping labelled controls, typing into
 * fields, answering prompts, waiting for alerts and reading the screen text and saved files. Each
 * test opens its own session in a using block, so the session is disposed when the test ends.
 * Setup steps are shared: JobTests.OpenYoga and JobTests.FinishMariesSession, and the local
 * OpenPtAdd, bring the app to a known page first. Schedule days are offsets from Today, so the
 * same data is hit whatever the run date.
 */
using System;

namespace App1111.Tests
{
    /// <summary>
    /// The rules and branches of the first commit's pages that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Read once when the class is first used, so every day offset in these tests counts from
        /// that same date.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today;

        [Fact]
        public void SignInRefusesEmptyFieldsAndAWrongPassword()
        {
            using (var app = new AppSession())
            {
                // The first tap opens the sign-in page, and the second, once the username field is
                // ready, submits it with both fields empty.
                app.Tap("S'identifier");
                app.Ready("Nom d'utilisateur");
                app.Tap("S'identifier");
                app.WaitFor("[alerte] Champs obligatoires : Veuillez saisir votre nom d'utilisateur et votre mot de passe");

                app.Type("Nom d'utilisateur", "marie");
                app.Type("Mot de passe", "mauvais");
                // Waits until the typed name shows on screen, so the tap submits the filled form.
                app.Ready("[marie]");
                app.Tap("S'identifier");
                app.WaitFor("[alerte] Identifiants erronés");
                // A refused sign-in leaves the page open and writes no Auth.txt.
                Assert.Contains("== S'identifier ==", app.Phone.Screen);
                Assert.Null(app.File("Auth.txt"));
            }
        }

        [Fact]
        public void ClassScheduleAlertsOnADayWithoutClasses()
        {
            using (var app = new AppSession())
            {
                app.Tap("Horaire de cours");
                // Two days ahead is a day with no classes, so the calendar raises an alert instead
                // of listing any.
                app.TapDay(Today.AddDays(2));
                app.WaitFor("[alerte] Aucun événement pour cette journée.");
            }
        }

        [Fact]
        public void ClassDetailsBookOnlyWhatCanBeBooked()
        {
            using (var app = new AppSession())
            {
                // Signed out: the button asks to sign in first and opens the sign-in page.
                JobTests.OpenYoga(app);
                app.Tap("S'il vous plait Connectez-vous d'abord");
                app.Ready("Nom d'utilisateur");
                for (var i = 0; i < 4; i++)
                {
                    app.Phone.Send("b");
                }

                // From here the user is signed in, so class details offer booking instead of
                // sign-in.
                app.SignIn("marie", "marie1");
                app.Tap("Horaire de cours");
                app.TapDay(Today.AddDays(1));
                app.Tap("Nord");
                app.Tap("Boxe");
                // Boxe at Nord tomorrow has no free places, so only this notice shows.
                app.Ready("Pas de places disponibles");
                app.Phone.Send("b");

                // A class that books places asks for a free one.
                app.Tap("Centre");
                app.Tap("Spinning");
                app.Tap("Reserve maintenant");
                var screen = app.Ready("Veuillez choisir votre siège");
                // Free seats are listed by their own numbers behind a running index: seat 3 is
                // taken, so the third entry is seat 4.
                Assert.Contains("1) 1   2) 2   3) 4", screen);
                // Answers with the seat number 4, which is the third entry in the list.
                app.Answer("4");
                app.WaitFor("[alerte] Réservation terminée");

                // More than a day ahead: nothing to book.
                app.Tap("Horaire de cours");
                // Three days ahead is past the booking window, so the page shows neither the
                // button nor a place count.
                app.TapDay(Today.AddDays(3));
                screen = app.Ready("Pilates");
                Assert.DoesNotContain("Reserve maintenant", screen);
                Assert.DoesNotContain("Places disponibles", screen);
            }
        }

        /// <summary>
        /// Signs in, opens the PT schedule five days ahead, picks the PT session type and waits for
        /// the add page's submit button.
        /// </summary>
        private static void OpenPtAdd(AppSession app, string userName, string password)
        {
            app.SignIn(userName, password);
            app.Tap("Horaires Pt");
            app.TapDay(Today.AddDays(5));
            app.Tap("Ajouter une session");
            app.Answer("PT");
            app.Ready("ajouter la session PT");
        }

        [Fact]
        public void PtAddPageWantsATrainerAndAStartBeforeTheEnd()
        {
            using (var app = new AppSession())
            {
                OpenPtAdd(app, "marie", "marie1");
                // Submitting before any trainer is chosen is refused.
                app.Tap("ajouter la session PT");
                app.WaitFor("[alerte] Le formateur doit d'abord être sélectionné");
                // With the default times the trainer check is refused, so no trainer is listed.
                app.Tap("Vérifier les formateurs disponibles");
                app.WaitFor("[alerte] Veuillez ajuster les paramètres d'heure");
                Assert.DoesNotContain("Karim Haddad", app.Phone.Screen);
            }
        }

        /// <summary>
        /// Each row is a user whose account the server refuses for a different reason, with the
        /// alert text expected for it.
        /// </summary>
        [Theory]
        [InlineData("julien", "julien1", "Un paiement en attente doit être réglé")]
        [InlineData("lea", "lea1", "votre abonnement est expiré")]
        [InlineData("tom", "tom1", "Aucun pt restant dans votre solde")]
        public void PtAddPageReportsTheServersRefusals(string userName, string password, string alert)
        {
            using (var app = new AppSession())
            {
                OpenPtAdd(app, userName, password);
                // Changes the field that shows 17:00 to 16:00 so the time check passes and
                // trainers are listed.
                app.Type("17:00", "16:00");
                app.Tap("Vérifier les formateurs disponibles");
                app.Tap("Karim Haddad");
                app.Tap("ajouter la session PT");
                app.WaitFor(alert);
                // After the refusal the app leaves the add page for one that shows the class
                // schedule entry.
                app.Ready("Horaire de cours");
            }
        }

        [Fact]
        public void RatingWithoutStarsFailsAndASessionIsRatedOnce()
        {
            using (var app = new AppSession())
            {
                JobTests.FinishMariesSession(app);
                // Submitting before a star is tapped fails with an alert.
                app.Tap("Submit");
                app.WaitFor("[alerte] Impossible d'appliquer la note, veuillez réessayer plus tard");

                // The first pass rates the session and the second tries again, which the server
                // refuses.
                for (var i = 0; i < 2; i++)
                {
                    app.Tap("Notifications");
                    app.Tap("Évaluez votre session PT");
                    // Tapping a white star turns it yellow, and the test waits for that before
                    // submitting.
                    app.Tap("starWhite.png");
                    app.Ready("starYellow.png");
                    app.Tap("Submit");
                }

                app.WaitFor("[alerte] Pt déjà noté");
            }
        }

        [Fact]
        public void FeedbackRefusesEmptyAndOverlongText()
        {
            using (var app = new AppSession())
            {
                app.SignIn("marie", "marie1");
                app.Tap("Commentaires");
                app.Tap("Proposer");
                app.WaitFor("[alerte] Le texte des commentaires ne peut pas être vide");
                // 3001 characters is one over the 3000 limit.
                app.Type("{", new string('a', 3001));
                app.Ready("{aaa");
                app.Tap("Proposer");
                app.WaitFor("[alerte] Les commentaires ne peuvent pas dépasser 3000 caractères");
                Assert.Contains("== Commentaires ==", app.Phone.Screen);
            }
        }

        [Fact]
        public void SignOutCancelledKeepsTheUser()
        {
            using (var app = new AppSession())
            {
                app.SignIn("marie", "marie1");
                app.Tap("Déconnecter");
                // Cancelling the confirmation keeps the stored user c1.
                app.Answer("Annuler");
                app.Ready("Programme Sportif");
                Assert.Contains("\"UserId\":\"c1\"", app.File("Auth.txt"));

                // A sign-out the server does not confirm keeps the user too.
                app.StopServer();
                app.Tap("Déconnecter");
                app.Answer("Oui");
                app.WaitFor("[alerte] Quelque chose c'est mal passé");
                app.Ready("Programme Sportif");
                Assert.Contains("\"UserId\":\"c1\"", app.File("Auth.txt"));
            }
        }
    }
}
