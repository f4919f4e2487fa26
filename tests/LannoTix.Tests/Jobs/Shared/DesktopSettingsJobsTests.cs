/*
 * Tests that run the settings jobs through the desktop program's home tiles, after DesktopProgram
 * starts it and signs in. The saved results are read back from UserSettings, GlobalSettings and
 * the local PatientRepository resolved through MobileUnity. Data posted to the server after
 * sign-in is only visible locally once a resync has run. The offline test forces CrossConnectivity
 * and restores it in a finally block, so the tests that run after it are not left offline.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FormsPlatform;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using LannoTix.Tests.Support;
using Mobile.Core.Helpers;
using Plugin.Connectivity;
using Xunit;

namespace LannoTix.Tests.Jobs.Shared
{
    /// <summary>
    /// The settings jobs as the desktop program shows them: its home's "Configurer" and "Déconnexion" tiles, signed in as kine.martin.
    /// </summary>
    public class DesktopSettingsJobsTests
    {
        [Fact]
        public async Task AgendaSettingsAreSavedAndAStartAfterTheEndIsMendedOnLeaving()
        {
            await using var desktop = await DesktopProgram.StartAsync();
            desktop.SignIn();
            Screen.Tap("Configurer");
            Assert.StartsWith("== NavigationPageBase > WpfParametersView \"Paramètres de l'agenda\"", Screen.Show());

            // The hour entries show the saved hours, 7 and 21.
            Screen.Type("7", "22");
            Screen.Type("21", "8");
            Screen.Pick("Normale", "Grande");
            Screen.Tap("Valider");

            Assert.Contains("WpfHomeView", Screen.Show());
            // On leaving, the hours are swapped to start 8 and end 22. "Grande" is expected to
            // save a line height of 80.
            Assert.Equal((8, 22, 80), (UserSettings.Current.AgendaStartHour, UserSettings.Current.AgendaEndHour, UserSettings.Current.AgendaLineHeight));
        }

        [Fact]
        public async Task ResyncRebuildsTheLocalDataFromTheServerAndOfflineKeepsIt()
        {
            await using var desktop = await DesktopProgram.StartAsync();
            desktop.SignIn();
            // The patient is posted after sign-in, so the local data lacks it until a resync.
            await desktop.Server.Api(HttpMethod.Post, "api/Patient", new PatientEditModelApi(new Patient { LastName = "Morel", FirstName = "Lucie" }, new PhysicianPatientRelation()));
            Screen.Tap("Configurer");

            Screen.Tap("Resynchroniser les données locales");

            // The popup closes itself once every repository is refreshed.
            Assert.StartsWith("== NavigationPageBase > WpfParametersView", Screen.Show());
            // The resync has filled the local repository with the patient from the server.
            Assert.Contains("Morel", (await MobileUnity.Resolve<PatientRepository>().All()).Select(x => x.LastName));

            // Connectivity is forced to offline, so this resync cannot reach the server and must
            // keep the local data.
            CrossConnectivity.Force(false);
            try
            {
                Screen.Tap("Resynchroniser les données locales");
                Assert.Contains("Morel", (await MobileUnity.Resolve<PatientRepository>().All()).Select(x => x.LastName));
            }
            finally
            {
                // null returns connectivity to its normal reporting.
                CrossConnectivity.Force(null);
            }
        }

        [Fact]
        public async Task LogOutShowsTheSignInFormAlsoAfterARestart()
        {
            await using var desktop = await DesktopProgram.StartAsync();
            desktop.SignIn();

            Screen.Tap("Déconnexion");

            Assert.StartsWith("== LoginView", Screen.Show());
            // AutoConnect being off is what sends the restarted program to the sign-in form.
            Assert.False(GlobalSettings.Current.AutoConnect);
            // A new MainWindow starts the program again in the same process.
            new LannoTix.Desktop.MainWindow();
            HeadlessPlatform.RunUntilIdle();
            Assert.StartsWith("== LoginView", Screen.Show());
        }
    }
}
