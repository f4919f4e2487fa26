/*
 * Drives the desktop program end to end through its Synchronisation screen. Each test starts the
 * program, with or without the seeded practice database, signs in, taps through the screen and
 * asserts on the rendered text. The cases cover sending the data files, the read error of an empty
 * practice database, and the refusal when no practice software is found. They also cover pushing
 * new and updated patients to the server and checking again, and matching office physicians to
 * practice ones. Results are read from Screen.Show, from the server's API and from
 * UserSettings.Current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FormsPlatform;
using LannoTix.Desktop.Sync;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.Tests.Support;
using Xunit;

namespace LannoTix.Tests.Jobs.Desktop
{
    /// <summary>
    /// C1–C4: the desktop program signed in as kine.martin beside the practice database stand-in
    /// (4 patients, practitioners MARTIN Claire and DURAND Paul, a substitute).
    /// </summary>
    public class PracticeSyncJobsTests
    {
        [Fact]
        public async Task DataFilesAreSentWithTheirCount()
        {
            // The true argument starts the program beside the seeded practice database; the tests
            // started without it find no practice software.
            await using var desktop = await DesktopProgram.StartAsync(true);
            desktop.SignIn();
            Screen.Tap("Synchronisation");

            Screen.Tap("Envoyer les fichiers");
            // The send completes asynchronously, so the headless platform runs for a second before
            // the count label is read.
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(1));

            // The database's folder holds the database file alone.
            Assert.Contains("Label: 1 fichier(s) envoyé(s)", Screen.Show());
        }

        [Fact]
        public async Task AnEmptyPracticeDatabaseEndsOnTheReadError()
        {
            await using var desktop = await DesktopProgram.StartAsync();
            // Set after start but before sign-in, the variable points the bridge at a new SQLite
            // file in an empty temporary folder, so opening Synchronisation cannot read practice
            // data.
            Environment.SetEnvironmentVariable(BridgeService.VegaDbVariable, "Driver=SQLite3;Database=" + Path.Combine(Directory.CreateTempSubdirectory().FullName, "vega.db"));
            desktop.SignIn();

            Screen.Tap("Synchronisation");

            Assert.Contains("Label#TitleLabel: Erreur de lecture", Screen.Show());
        }

        [Fact]
        public async Task DataFilesWithoutPracticeSoftwareAreNotSent()
        {
            await using var desktop = await DesktopProgram.StartAsync();
            desktop.SignIn();
            Screen.Tap("Synchronisation");
            Assert.Contains("Label: Aucun logiciel trouvé", Screen.Show());

            Screen.Tap("Envoyer les fichiers");

            Assert.Contains("Label: Envoi interrompu : Aucun logiciel trouvé", Screen.Show());
        }

        [Fact]
        public async Task PatientsSentToTheServerAreKnownOnTheNextCheck()
        {
            await using var desktop = await DesktopProgram.StartAsync(true);
            // Entered on the server before, without the practice software's reference: matched by name.
            await desktop.Server.Api(HttpMethod.Post, "api/Patient", new PatientEditModelApi(new Patient { LastName = "Dupont", FirstName = "Jean" }, new PhysicianPatientRelation()));
            desktop.SignIn();
            Screen.Tap("Configurer");
            Screen.Tap("Synchronisation");
            // The date picker beside "Synchroniser les patients créés à partir du", the only one.
            Screen.Pick(null, DateTime.Today.AddDays(-60).ToString("d"));
            Screen.Tap("Valider");
            Screen.Tap("Synchronisation");
            Screen.Tap("Synchroniser les patients");

            Screen.Tap("Vérifier les nouveaux patients");
            // Three practice patients have no server match and one matches the patient posted
            // above, hence 3 new and 1 updated.
            Assert.Contains("{Tous|Nouveaux (3)|Mis à jour (1)}", Screen.Show());
            Screen.Tap("Envoyer tout");
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(3));
            Assert.Contains("Label: 3 patient(s) créé(s)" + Environment.NewLine + "1 patient(s) mis à jour", Screen.Show());
            Screen.Tap("Vérifier les nouveaux patients");

            // Once everything is sent, a second check finds nothing new or changed, and all four
            // server patients carry their practice references.
            Assert.Contains("{Tous|Nouveaux (0)|Mis à jour (0)}", Screen.Show());
            var patients = (await desktop.Server.Api(HttpMethod.Get, "api/PatientRelation")).ToObject<List<PhysicianPatientRelation>>().Select(x => x.Patient).ToList();
            Assert.Equal(new[] { "B001", "B002", "B003", "B004" }, patients.Select(x => x.LocalRef).OrderBy(x => x));
            Assert.Equal("0612345678", patients.Single(x => x.LastName == "DUPONT").PhoneNumbers.Single(x => x.PhoneNumberType == PhoneNumberType.Mobile).Phone);
        }

        [Fact]
        public async Task OfficePhysiciansAreMappedToThePracticeOnes()
        {
            await using var desktop = await DesktopProgram.StartAsync(true);
            desktop.SignIn();
            Screen.Tap("Configurer");

            Screen.Tap("Synchronisation");

            Assert.Contains("Seule la synchronisation avec Véga est disponible", Screen.Show());
            // Names match; the practice's substitute is never offered.
            var mapping = UserSettings.Current.VegaPhysicianMapping.ToDictionary(x => x.OfficePhysician.LastName, x => x.LocalPhysician?.RefPS);
            Assert.Equal(new Dictionary<string, string> { ["Martin"] = "PS01", ["Durand"] = null }, mapping);
        }
    }
}
