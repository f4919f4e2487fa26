/*
 * Drives the SMS phone program through its screens and checks what reaches the phone's outbox
 * after each way of texting patients: reminders, a text to all patients, a text to one day's
 * patients and a summary of a patient's appointments. It also covers the reminder history and the
 * SMS settings. Every test starts from StartWithOnePatient and disposes the phone with await using
 * when it ends. Screen finds controls by their visible label and Phone.Outbox holds the texts
 * sent. UserSettings.Current is read and written directly, both to set up a test and to check its
 * result.
 */
using System;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using LannoTix.Models.Local;
using LannoTix.Tests.Support;
using Plugin.Connectivity;
using Xunit;

namespace LannoTix.Tests.Jobs.PhoneSms
{
    /// <summary>The SMS phone: what the phone's outbox holds after each way of texting patients.</summary>
    public class SmsJobsTests
    {
        /// <summary>
        /// Fixed once, from the local date at the moment the class is first used. The booking and
        /// every date asserted below derive from it, so they agree with each other.
        /// </summary>
        private static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);

        /// <summary>A patient booked tomorrow at 10:00, then the home page with no pause between SMS.</summary>
        private static async Task<SmsPhone> StartWithOnePatient()
        {
            var phone = await SmsPhone.StartAsync();
            await phone.Book("Dupont", "0612345678", Tomorrow.AddHours(10));
            SignInJobsTests.ToHome();
            // With no pause between texts, a send run takes no longer than the one- or two-second
            // waits the tests allow.
            UserSettings.Current.DelayBetweenSms = 0;
            return phone;
        }

        /// <summary>
        /// Opens the reminder screen and sends at once. A caller that sends twice must use
        /// Screen.Back in between to get back to the home tiles.
        /// </summary>
        private static void SendReminders()
        {
            Screen.Tap("Rappel SMS");
            Screen.Tap("Envoyer maintenant");
        }

        [Fact]
        public async Task ManualRemindersTextTomorrowsPatients()
        {
            await using var phone = await StartWithOnePatient();
            Screen.Tap("Rappel SMS");
            // A row of the list opens its appointment.
            Screen.Tap("[0]");
            // Opening a row and coming back must still leave the list able to send: the send below
            // still texts the booked patient.
            Assert.StartsWith("== NavigationPageBase > AppointmentTabbedView", Screen.Show());
            Screen.Back();
            Screen.Tap("Envoyer maintenant");

            Assert.Contains("Un SMS envoyé.", Screen.Show());
            var sms = Assert.Single(Phone.Outbox);
            Assert.Equal("0612345678", sms.To);
            // The date is formatted with the current culture's full day and month names. Under a
            // French culture, a Tuesday 5 March reads "mardi 5 mars".
            Assert.Contains($"vous avez rendez-vous le {Tomorrow:dddd d MMMM} à 10h00", sms.Text);
        }

        [Fact]
        public async Task RemindedAppointmentsAreNotRemindedTwice()
        {
            await using var phone = await StartWithOnePatient();
            SendReminders();
            Screen.Back();
            // The second run finds the only appointment already reminded, so it sends nothing and
            // the outbox still holds one text.
            SendReminders();

            Assert.Contains("Aucun SMS envoyé", Screen.Show());
            Assert.Single(Phone.Outbox);
        }

        [Fact]
        public async Task SmsToAllPatientsTextsEachMobileThenCloses()
        {
            await using var phone = await StartWithOnePatient();
            Screen.Tap("SMS à tous les patients");
            Screen.Tap("Envoyer");
            // The send runs after the tap returns. The one-second wait lets it finish and lets the
            // page close back to the home.
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(1));

            // The pre-filled message is sent unchanged when the user does not edit it.
            Assert.Equal("Bonjour, c'est votre kiné", Assert.Single(Phone.Outbox).Text);
            Assert.Contains("HomeView", Screen.Show());
        }

        [Fact]
        public async Task AnEmptyMessageIsNotSent()
        {
            await using var phone = await StartWithOnePatient();
            Screen.Tap("SMS à tous les patients");
            // Empties the field found by its text "Bonjour", which holds the pre-filled message,
            // so the page has nothing to send.
            Screen.Type("Bonjour", "");
            Screen.Tap("Envoyer");

            Assert.Contains("Veuillez saisir un message à envoyer.", Screen.Show());
            Assert.Empty(Phone.Outbox);
        }

        [Fact]
        public async Task SmsToAllPatientsOfflineAsksToConnect()
        {
            await using var phone = await StartWithOnePatient();
            Screen.Tap("SMS à tous les patients");
            // Connectivity is forced off after the page has opened, so the check is made when
            // sending rather than when opening.
            CrossConnectivity.Force(false);
            Screen.Tap("Envoyer");

            Assert.Contains("Connectez vous à internet pour envoyer un SMS à tous vos patients.", Screen.Show());
            Assert.Empty(Phone.Outbox);
        }

        [Fact]
        public async Task SmsToADaysPatientsTextsTheSelectedOnes()
        {
            await using var phone = await StartWithOnePatient();
            Screen.Tap("SMS aux patients d'une journée");
            Screen.Pick("", Tomorrow.ToShortDateString()); // the date picker has no name
            Screen.Tap("Envoyer");
            // This send also completes in the background, so the test gives it two seconds before
            // reading the outbox.
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(2));

            var sms = Assert.Single(Phone.Outbox);
            Assert.Equal("0612345678", sms.To);
            // The text sent is the page's default message for a day's patients.
            Assert.Contains("J'aurai 10 minutes de retard", sms.Text);
        }

        [Fact]
        public async Task SmsSummaryListsThePatientsComingAppointments()
        {
            await using var phone = await StartWithOnePatient();
            Screen.Tap("Récapitulatif par SMS");
            Screen.Tap("Dupont");
            Screen.Tap("Envoyer");
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(2));

            var sms = Assert.Single(Phone.Outbox);
            // Unlike the reminder, the summary uses the abbreviated month and the "10:00" clock
            // form rather than "10h00".
            Assert.Contains($"{Tomorrow:dddd d MMM} à 10:00", sms.Text);
            // The text must not carry the raw "%%r" sequence.
            Assert.DoesNotContain("%%r", sms.Text);
        }

        [Fact]
        public async Task HistoryShowsTheReminderBatchAndWhoWasTexted()
        {
            await using var phone = await StartWithOnePatient();
            SendReminders();
            Screen.Back();
            Screen.Tap("Historique");
            // Dismisses the explanation shown when the history opens, before the batch list can be
            // read.
            Screen.Tap("J'ai compris");
            Assert.Contains("1 SMS envoyé", Screen.Show());

            // The first batch row opens the list of numbers texted in that batch.
            Screen.Tap("[0]");
            Assert.Contains("Envoyé au 0612345678", Screen.Show());

            Screen.Back();
            Screen.Tap("Nettoyer");
            Screen.Answer("Supprimer");
            // After confirmation, clearing empties the list of sent batches.
            Assert.Contains("RemindersSentList: 0 rows", Screen.Show());
        }

        [Fact]
        public async Task SmsSettingsTurnAutomaticRemindersOn()
        {
            await using var phone = await StartWithOnePatient();
            Screen.Tap("Configurer");
            Screen.Tap("SMS");
            Screen.Tap("Activer les rappel SMS automatiques depuis ce téléphone");
            Screen.Tap("Valider");

            Assert.True(UserSettings.Current.IsAutoSmsReminderActivated);
            Assert.Contains("HomeView", Screen.Show());
        }

        [Fact]
        public async Task HomeVisitsTickedThenUntickedLeaveAutomaticRemindersOn()
        {
            await using var phone = await StartWithOnePatient();
            Screen.Tap("Configurer");
            Screen.Tap("SMS");
            Screen.Tap("Activer les rappel SMS automatiques depuis ce téléphone");
            // Ticking the home-visit exclusion and then unticking it must not switch the automatic
            // reminders off.
            Screen.Tap("Ne pas envoyer pour les domiciles");
            Screen.Tap("Ne pas envoyer pour les domiciles");

            Assert.True(UserSettings.Current.IsAutoSmsReminderActivated);
        }

        [Fact]
        public async Task RefusingTheSmsPermissionTurnsAutomaticRemindersOff()
        {
            await using var phone = await StartWithOnePatient();
            // The permission is refused before the tap and again after the OK, so the request made
            // after the dialog is refused as well.
            Phone.SetPermission("SEND_SMS", false);
            Screen.Tap("Configurer");
            Screen.Tap("SMS");
            Screen.Tap("Activer les rappel SMS automatiques depuis ce téléphone");
            Screen.Answer("OK");
            Phone.SetPermission("SEND_SMS", false);
            // Runs the pending work so the refusal alert is on screen before it is read.
            HeadlessPlatform.RunUntilIdle();
            Assert.Contains("Vous devez autoriser l'application à envoyer des SMS.", Screen.Show());
            Screen.Answer("Ok");

            Assert.False(UserSettings.Current.IsAutoSmsReminderActivated);
        }
    }
}
