/*
 * Runs the SMS phone program, signed in against the test server, through the jobs it shares with
 * the other builds: first-run settings, the developer trace, videos, contact and support, and an
 * appointment opened from a push banner. SignedIn can create a slot through the server API before
 * signing in, so the work queued by the sign-in brings it down. OpenSlot then goes to the home,
 * reads the slot's id back from the server and pushes a banner naming it. Assertions read
 * Screen.Show, the server API and the device's recorded intents. Connectivity is forced off, and
 * later released, with CrossConnectivity.Force.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using LannoTix.Models;
using LannoTix.Models.Local;
using LannoTix.Tests.Support;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Xunit;

namespace LannoTix.Tests.Jobs.Shared
{
    /// <summary>
    /// The shared jobs as the SMS phone program reaches them: its first-run settings, its home tiles, and
    /// the appointment a push banner opens. Signed in as kine.martin; the background work the sign-in queues has run.
    /// </summary>
    public class PhoneJobsTests
    {
        /// <summary>The phone signed in, with a slot of kine.martin tomorrow at 10:00 made before when asked (booked for a new patient when named).</summary>
        private static async Task<SmsPhone> SignedIn(bool slot = false, string lastName = null, string mail = null)
        {
            var phone = await SmsPhone.StartAsync();
            // The slot is posted before SignIn, so the work the sign-in queues already finds it on
            // the server.
            if (slot)
            {
                // Keys are the server API's own names, used as they stand. With "x" at 0 the slot
                // stays free.
                var model = new JObject { ["a"] = DateTime.Today.AddDays(1), ["b"] = "10:00", ["c"] = 30, ["x"] = 0 };
                if (lastName != null)
                    model.Merge(new JObject { ["i"] = lastName, ["j"] = "Anne", ["k"] = mail, ["l"] = new JObject { ["p"] = "0612345678", ["t"] = 4 }, ["m"] = 4, ["n"] = true, ["w"] = true, ["x"] = 1 });
                await phone.Server.Api(HttpMethod.Post, "api/NewSlot", model);
            }
            SmsPhone.SignIn();
            // Lets the work queued by the sign-in finish before any test reads the screen.
            HeadlessPlatform.RunUntilIdle();
            return phone;
        }

        /// <summary>Leaves the first-run settings and the notifications offer for the home.</summary>
        private static void Home()
        {
            Screen.Tap("Valider");
            Screen.Tap("Retour");
        }

        /// <summary>The slot as the server holds it, opened from a push banner on the home.</summary>
        private static async Task OpenSlot(SmsPhone phone)
        {
            Home();
            // Single fails unless the server holds exactly one appointment, so the id sent below
            // is unambiguous.
            var appointment = (await phone.Server.Api(HttpMethod.Get, "api/Appointment")).Single();
            // NotificationRedirection and AppointmentId are what make tapping the banner open that
            // appointment's details.
            await Phone.PushMessage(new Dictionary<string, string>
            {
                ["Title"] = "Rendez-vous", ["Body"] = "Ouvrir le rendez-vous", ["ChannelId"] = "appointment",
                ["AppointmentId"] = (string)appointment["i"], ["NotificationRedirection"] = "Appointment"
            });
            // Lets the banner be posted before it is tapped.
            HeadlessPlatform.RunUntilIdle();
            Screen.Tap("Ouvrir le rendez-vous");
        }

        [Fact]
        public async Task SettingsOpenAtFirstRunThenFromTheHomeTile()
        {
            await using var phone = await SignedIn();

            var firstRun = Screen.Show();
            Assert.StartsWith("== NavigationPageBase > ParametersView \"Paramètres\"", firstRun);
            Assert.Contains("Label#MenuText: Permissions", firstRun);
            // Reaching the settings on first run is enough to mark the app as configured.
            Assert.True(UserSettings.Current.HasConfiguredApplication);
            Home();
            // On a phone the home tile opens the tablet's settings, with the agenda first.
            Screen.Tap("Configurer");
            var hub = Screen.Show();
            // On the phone, the home tile opens the agenda settings hub rather than the first-run
            // settings page.
            Assert.StartsWith("== NavigationPageBase > WpfParametersView \"Paramètres de l'agenda\"", hub);
            Assert.Contains("Label#MenuText: SMS", hub);
        }

        [Fact]
        public async Task FiveTapsOnTheVersionShowTheSyncTraces()
        {
            await using var phone = await SignedIn();

            // Five taps in a row on the version label switch developer mode on, which shows the
            // Trace tile.
            for (var i = 0; i < 5; i++)
                Screen.Tap("VersionLabel");

            Assert.Contains("Label#VersionLabel: Mode développeur activé", Screen.Show());
            Home();
            Screen.Tap("Trace");
            // The sign-in's trace, under those of the background run.
            Assert.Matches(@"\[3\] .*Start WorkInProgress", Screen.Show());
            // Emptying the traces leaves the list with no rows.
            Screen.Tap("Vider");
            Assert.Contains("List#ListView: 0 rows", Screen.Show());
        }

        [Fact]
        public async Task VideosAreListedByTopic()
        {
            await using var phone = await SignedIn();
            Home();

            Screen.Tap("Vidéos");

            var list = Screen.Show();
            Assert.StartsWith("== NavigationPageBase > VideoListView \"Documentation vidéo\"", list);
            // Each of the two rows is listed under its own topic header.
            Assert.Contains("List: 2 rows", list);
            Assert.Contains("-- Agenda --", list);
            Assert.Contains("-- Rappels SMS --", list);
        }

        [Fact]
        public async Task VideosOfflineSayToConnect()
        {
            await using var phone = await SignedIn();
            Home();
            // Connectivity is forced off only after reaching the home, so the check is made when
            // the videos open.
            CrossConnectivity.Force(false);

            Screen.Tap("Vidéos");

            Assert.Contains("Connectez-vous à internet pour visionner les vidéos.", Screen.Show());
        }

        [Fact]
        public async Task ContactMessageIsSentAndSupportIsCalled()
        {
            await using var phone = await SignedIn();
            Home();
            Screen.Tap("Contact");
            Screen.Tap("Envoyer");
            // The empty title is refused on the page, before any send.
            Assert.Contains("Label: Le titre est obligatoire.", Screen.Show());

            Screen.Type("Titre", "Rappels");
            Screen.Type("Votre message", "Les rappels partent bien.");
            Screen.Tap("Envoyer");

            Assert.Contains("Label#ResultLabel: Envoi réussi!", Screen.Show());
            Screen.Tap("Fermer");
            Screen.Tap("Support");
            Assert.Contains("Alert: Appeler le 0100 000 000?", Screen.Show());
            // The dialler (Xamarin.Essentials) writes what it does to the console.
            var console = Console.Out;
            // The dialler's console output is captured only around the answer, and the original
            // writer is put back in finally. This way a failing answer cannot leave later tests
            // writing into this StringWriter.
            var dialler = new StringWriter();
            Console.SetOut(dialler);
            try
            {
                Screen.Answer("oui");
            }
            finally
            {
                Console.SetOut(console);
            }
            // The national number is dialled in international form: its leading 0 becomes +33, so
            // 0100 000 000 becomes +33100000000.
            Assert.Contains("[device] call +33100000000", dialler.ToString());
        }

        [Fact]
        public async Task FreeSlotIsDeletedFromItsDetails()
        {
            await using var phone = await SignedIn(true);
            await OpenSlot(phone);
            // A slot made without a patient shows as free.
            Assert.Contains("Label: Libre", Screen.Show());

            Screen.Tap("Supprimer");
            Screen.Answer("Supprimer");

            Assert.DoesNotContain("! Error", Screen.Show());
            // The server's record of the slot has its "id" field set to true after the delete.
            Assert.True((bool)(await phone.Server.Api(HttpMethod.Get, "api/Appointment")).Single()["id"]);
        }

        [Fact]
        public async Task ConfirmedAppointmentIsCancelled()
        {
            await using var phone = await SignedIn(true, "Dupont");
            await OpenSlot(phone);
            Screen.Tap("Annuler");
            Assert.StartsWith("== NavigationPageBase > AppointmentEdit \"Annuler un rendez-vous\"", Screen.Show());

            // Confirming leaves the edit page and returns to the details, which now show the
            // cancelled state and an option to put the appointment back.
            Screen.Tap("Annuler le rendez-vous");

            var details = Screen.Show();
            Assert.Contains("Label: Annulé", details);
            Assert.Contains("Label: Remettre", details);
            // Both sides are cast to int because the server sends the "sa" field as a number.
            Assert.Equal((int)AppointmentStatus.Cancelled, (int)(await phone.Server.Api(HttpMethod.Get, "api/Appointment")).Single()["sa"]);
        }

        [Fact]
        public async Task PatientFileOpensTheSmsApp()
        {
            await using var phone = await SignedIn(true, "Dupont");
            await OpenSlot(phone);

            Screen.Tap("Dupont Anne");
            Assert.StartsWith("== NavigationPageBase > PatientTabbedView \"Dupont Anne\" > PatientDetailsView \"Fiche\"", Screen.Show());
            Screen.Tap("Sms");

            // Device records the intent raised: the SMS app opens on the patient's mobile with the
            // default greeting as its body.
            Assert.Contains("act=android.intent.action.SENDTO dat=smsto:0612345678 extras=[sms_body, Bonjour, c'est votre kiné.]", phone.Device.ToString());
        }

        [Fact]
        public async Task SummaryIsMailedToThePatient()
        {
            await using var phone = await SignedIn(true, "Dupont", "anne.dupont@example.org");
            await OpenSlot(phone);
            Screen.Tap("Dupont Anne");

            Screen.Tap("EnvelopeOpenText");
            // Forced offline, the send stays on the summary page with a request to connect.
            CrossConnectivity.Force(false);
            Screen.Tap("Envoyer");
            var offline = Screen.Show();
            Assert.StartsWith("== NavigationPageBase > PatientMailSummaryView \"Récapitulatif des rendez-vous\"", offline);
            Assert.Contains("Connectez vous à internet", offline);
            // Passing null stops forcing the offline state, so the second send goes through and
            // returns to the patient's details.
            CrossConnectivity.Force(null);
            Screen.Tap("Envoyer");

            Assert.Contains("PatientDetailsView", Screen.Show());
            // The server's notification list holds the confirmation naming the address the summary
            // was mailed to.
            Assert.Contains("Récapitulatif envoyé à anne.dupont@example.org", (await phone.Server.Api(HttpMethod.Get, "api/Notification")).Select(x => (string)x["m"]));
        }
    }
}
