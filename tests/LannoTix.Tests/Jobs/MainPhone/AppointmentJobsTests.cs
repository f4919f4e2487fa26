using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using LannoTix.Server;
using LannoTix.Tests.Support;
using LannoTix.ViewModels;
using LannoTix.ViewModels.Agenda;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LannoTix.Tests.Jobs.MainPhone
{
    /// <summary>
    /// The agenda, adding to the agenda, booking an appointment, appointments to confirm,
    /// latest notifications and push messages.
    /// </summary>
    public class AppointmentJobsTests
    {
        /// <summary>Signs in once the server holds appointments to confirm at 10:00 on those days from today, booked from elsewhere.</summary>
        private static async Task<TestServer> WithAppointmentsToConfirm(params int[] days)
        {
            // The server has to be running and seeded before SignIn, so that the first load after
            // sign-in already includes these appointments.
            var server = await TestServer.StartAsync();
            // Each offset becomes one unconfirmed 30-minute appointment at 10:00 for a new patient
            // Dupont. For example, (-1, 1) gives one appointment yesterday and one tomorrow.
            foreach (var day in days)
                await server.Post("Appointment", new NewRdvModel
                {
                    NewSlot = true, Date = DateTime.Today.AddDays(day), StartHour = "10:00", Duration = 30, LastName = "Dupont", IsNewPatient = true, IsRdvConfirmed = false
                });
            // SignIn with its default toHome taps through the first-run settings and back, so the
            // caller starts on the home page. It returns the same server, so the caller's await
            // using disposes it.
            return MainPhone.SignIn(server);
        }

        [Fact]
        public async Task TheAgendaShowsTodaysAppointmentAndCountsItToConfirm()
        {
            // A single unconfirmed appointment dated today.
            await using var server = await WithAppointmentsToConfirm(0);
            Screen.Tap("Agenda");
            var agenda = Screen.Show();
            // The count of 1 comes from that single seeded appointment.
            Assert.Contains("Label#SlotsToConfirm: 1", agenda);
            Assert.Contains("Dupont", agenda);
        }

        [Fact]
        public async Task TheWeekAgendaFlagsTodayAndItsDayStripCountsEachDayOnceAsItGrows()
        {
            // Off the strip's seven days, so their counts show no badge to tap by mistake.
            await using var server = await WithAppointmentsToConfirm(-5, 10, 31);
            // These settings are set before the agenda opens, so they are in place when the agenda
            // page is built.
            UserSettings.Current.AgendaNavigationBarStats = AppointmentStatus.ToBeConfirmed;
            UserSettings.Current.AgendaDayCountPortrait = 7;
            Screen.Tap("Agenda");
            // Vm casts the BindingContext of the top page: the last modal, otherwise the current
            // page of the navigation and its tabs.
            var agenda = MainPhone.Vm<AgendaViewModel>();
            // Exactly one entry of the day strip may be flagged current, and it must be today.
            Assert.Equal(DateTime.Today, Assert.Single(agenda.AppointmentsInfo, x => x.IsCurrent).Date);

            // Tomorrow's counts reach a day past those loaded.
            Screen.Tap(DateTime.Today.AddDays(1).Day.ToString());
            // Sorted, Dates must equal exactly the three seeded dates. A day counted twice, or a
            // day with no appointment added as the strip grows, would break the sequence equality.
            Assert.Equal(new[] { -5, 10, 31 }.Select(x => DateTime.Today.AddDays(x)), agenda.Dates.Select(x => x.DateTime).OrderBy(x => x));
        }

        [Fact]
        public async Task AppointmentsToConfirmListsTheComingOneOnHoldAndOpensIt()
        {
            // Yesterday's appointment and tomorrow's appointment. Only one row is expected in the
            // list.
            await using var server = await WithAppointmentsToConfirm(-1, 1);
            Screen.Tap("RDV à confirmer");
            var list = Screen.Show();
            Assert.Contains("List#List: 1 rows", list);
            Assert.Contains("Dupont", list);
            // "[0]" taps the list's first row.
            Screen.Tap("[0]");
            Assert.Contains("AppointmentTabbedView", Screen.Show());
        }

        [Fact]
        public async Task TheLatestNotificationsShowTheNewAppointment()
        {
            await using var server = await WithAppointmentsToConfirm(1);
            Screen.Tap("Notifications");
            Assert.Contains("Vous avez ajouté un rendez-vous (non confirmé) avec Dupont", Screen.Show());
        }

        [Fact]
        public async Task ANewPushTokenReplacesTheLastOnTheServerWithTheTickedKindsAndAPushShowsOverTheHome()
        {
            // toHome false leaves the first-run settings open, so the test can change the
            // notification kinds before validating them.
            await using var server = await MainPhone.SignIn(toHome: false);
            // The notification permission is granted before any token arrives.
            Phone.SetPermission("POST_NOTIFICATIONS", true);
            Screen.Tap("Notifications");
            Screen.Tap("Nouveau document");
            Screen.Back();
            // The two tokens arrive one after the other. The server must end up holding only the
            // second.
            await Phone.NewToken("jeton-1");
            await Phone.NewToken("jeton-2");
            HeadlessPlatform.RunUntilIdle();
            // No API lists push tokens, so the Store's private _pushTokens dictionary is read by
            // reflection. Its values are (string, PushTokenModel) tuples.
            var tokens = (IDictionary)typeof(Store).GetField("_pushTokens", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server.App.Services.GetRequiredService<Store>());
            // Single proves that the second token replaced the first rather than being added
            // beside it.
            var (_, model) = ((string, PushTokenModel))Assert.Single(tokens.Values.Cast<object>());
            Assert.Equal("jeton-2", model.Token);
            // The earlier "Nouveau document" tap must have left that kind out of the registered
            // flags.
            Assert.False(model.PushNotificationType.HasFlag(PushNotificationType.NewDocument));

            // Validating and going back leaves the home on top, so the push message is shown over
            // it.
            Screen.Tap("Valider");
            Screen.Back();
            await Phone.PushMessage(new Dictionary<string, string> { ["Title"] = "Nouveau message", ["Body"] = "Dupont a écrit" });
            HeadlessPlatform.RunUntilIdle();
            Assert.Contains("Label: Nouveau message", Screen.Show());
        }

        [Fact]
        public async Task ANewConfirmedSlotForAPickedPatientIsBookedOnTheServerAndThePageCloses()
        {
            // The patient is posted before sign-in, so the patient picker lists it at row [0].
            await using var server = await TestServer.StartAsync();
            await server.Post("Patient", new PatientEditModelApi(new Patient { LastName = "Bernard", FirstName = "Jules" }, new PhysicianPatientRelation()));
            MainPhone.SignIn(server);
            Screen.Tap("Nouveau RDV");
            Screen.Tap("[0]");
            Screen.Tap("NewSlotButton");
            var vm = MainPhone.Vm<NewAppointmentViewModel>();
            // The date and the time are set on the view model directly rather than through the
            // pickers.
            vm.NewRdvModel.Date = DateTime.Today.AddDays(1);
            vm.NewSlotTime = new TimeSpan(11, 0, 0);
            Screen.Tap("Valider");
            Screen.Tap("Rdv confirmé");
            Screen.Tap("Valider");
            // The home being on top again shows that the booking page closed after saving.
            Assert.StartsWith("== NavigationPageBase > HomeView", Screen.Show());
            Assert.Contains("Bernard", await server.Held("Appointment"));
        }

        [Fact]
        public async Task APatientAPrivateAppointmentASlotAndAWeekTemplateAreAddedFromTheAgendaAndEachFormCloses()
        {
            // Rows are half hours from 7:00, so rows 4, 8, 12 and 16 are 9:00, 11:00, 13:00 and
            // 15:00. Add asserts after each save that the agenda is on top again.
            await using var server = await MainPhone.SignIn();
            Screen.Tap("Agenda");
            // Rows are half hours from 7:00 of the day shown, today.
            Add(4, "Un patient", "Ajouter", () =>
            {
                Screen.Tap("Nouveau patient");
                MainPhone.Vm<NewSlotAddPatientViewModel>().LastName = "Bernard";
            });
            Add(8, "Un rdv personnel", "Ajouter", () => MainPhone.Vm<NewSlotAddPatientViewModel>().Subject = "Banque");
            Add(12, "Une disponibilité", "Ajouter la disponibilité");
            Add(16, "Une semaine type", "Assigner");

            var held = await server.Held("Appointment");
            // This steps back to the Monday of the current week. Sunday (0) gives (0+6)%7 = 6 days
            // back, and Wednesday (3) gives 2.
            var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            // The held JSON must contain the new patient, the private subject, today's 13:00 slot
            // from row 12, and a slot on this week's Wednesday at 14:00.
            Assert.All(new[] { "Bernard", "Banque", DateTime.Today.ToString("yyyy-MM-dd") + "T13:00", monday.AddDays(2).ToString("yyyy-MM-dd") + "T14:00" },
                x => Assert.Contains(x, held));
        }

        /// <summary>Taps the agenda's row, the choice, fills the form and saves it: the agenda is on top again.</summary>
        private static void Add(int row, string choice, string save, Action fill = null)
        {
            // CalendarRow[n] is the agenda's nth half-hour row.
            Screen.Tap($"CalendarRow[{row}]");
            Screen.Tap(choice);
            // fill is optional because the slot and week-template forms are saved without further
            // input.
            fill?.Invoke();
            Screen.Tap(save);
            // The assertion checks that saving closed the form and returned to the agenda.
            Assert.StartsWith("== NavigationPageBase > AgendaViewV2", Screen.Show());
        }
    }
}
