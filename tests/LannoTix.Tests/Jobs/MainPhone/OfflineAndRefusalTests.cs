/*
 * Checks the main phone offline and on a refused permission. Connectivity is forced off, then the
 * patient, note and document forms and two view models are driven until they show their
 * connect-to-internet messages. The server is read to prove nothing was sent. A second test
 * refuses the contacts write permission and expects the alert pointing to the settings.
 */
using System;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using LannoTix.ViewModels;
using LannoTix.ViewModels.Agenda;
using Plugin.Connectivity;
using Xunit;

namespace LannoTix.Tests.Jobs.MainPhone
{
    /// <summary>What the main phone's forms say when the server cannot be reached, and when the user refuses the contacts.</summary>
    public class OfflineAndRefusalTests
    {
        [Fact]
        public async Task OfflineTheFormsAskForInternetAndSendNothing()
        {
            await using var server = await Support.TestServer.StartAsync();
            await server.PostFile("bilan.pdf", "%PDF-1.4 bilan", new { Title = "Bilan initial" });
            MainPhone.SignIn(server);
            CrossConnectivity.Force(false);
            // The finally block clears the forced connectivity even when an assertion fails, so
            // later tests are not left offline.
            try
            {
                Screen.Tap("Nouveau patient");
                Assert.Contains("Connectez vous à internet avant de valider votre patient", Screen.Show());
                Screen.Back();

                Screen.Tap("Nouvelle note");
                Screen.Type("InnerEditor", "Rappeler la mutuelle");
                Screen.Tap("Ajouter");
                Assert.Contains("Connectez vous à internet", Screen.Show());
                Assert.Equal("[]", await server.Held("Note"));

                Screen.Back();
                Screen.Tap("Documents");
                Screen.Back();
                Screen.Tap("Bilan initial");
                Screen.Tap("Modifier");
                Screen.Type("Bilan initial", "Bilan final");
                Screen.Tap("Mettre à jour");
                Assert.Contains("Connectez vous à internet.", Screen.Show());
                Assert.DoesNotContain("Bilan final", await server.Held("Document"));

                // These view models are built directly and their Send returns false offline;
                // RunUntilIdle then lets their message boxes be filled before the messages are
                // compared.
                var week = new AssignWeekViewModel();
                var rdv = new NewAppointmentViewModel();
                Assert.False(await week.Send());
                Assert.False(await rdv.Send());
                HeadlessPlatform.RunUntilIdle();
                Assert.Equal("Connectez vous à internet pour assigner votre semaine.", week.MessageBox.Message);
                Assert.Equal("Connectez vous à internet", rdv.MessageBox.Message);
            }
            finally
            {
                CrossConnectivity.Force(null);
            }
        }

        [Fact]
        public async Task RefusedContactsAskToOpenTheSettings()
        {
            await using var server = await MainPhone.SignIn(toHome: false);
            Screen.Tap("ContactMenuItem");
            Screen.Pick("Aucune", "Manuelle");
            Screen.Tap("Ajouter/Mettre à jour les contacts");
            // The permission is refused only after the contacts update is requested, so the denial
            // answers the pending request and triggers the alert.
            Phone.SetPermission("WRITE_CONTACTS", false);
            HeadlessPlatform.RunUntilIdle();
            Assert.Contains("Alert: Autorisation requise", Screen.Show());
            Screen.Answer("Fermer");
        }
    }
}
