/*
 * Covers the main phone's patient screens against a test server seeded through Post. One test
 * checks the list, the name search and the waiting list. The other creates a new patient and edits
 * a seeded one, with each step checked on screen and in the server's OfficePatient data.
 */
using System.Threading.Tasks;
using FormsPlatform;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.ViewModels.Patients;
using Xunit;

namespace LannoTix.Tests.Jobs.MainPhone
{
    /// <summary>Patients list and waiting list, create / edit a patient.</summary>
    public class PatientJobsTests
    {
        [Fact]
        public async Task ThePatientsListShowsTheSyncedPatientsTheSearchKeepsThoseNamedAndTheWaitingListThoseQueued()
        {
            await using var server = await TestServer();
            await server.Post("Patient", new PatientEditModelApi(new Patient { LastName = "Dupont", FirstName = "Léa" }, new PhysicianPatientRelation()));
            // IsOnQueue puts this patient on the waiting list, which is why the queue page below
            // shows this patient and not the other.
            await server.Post("Patient", new PatientEditModelApi(new Patient { LastName = "Bernard", FirstName = "Jules" }, new PhysicianPatientRelation { IsOnQueue = true }));
            MainPhone.SignIn(server);
            Screen.Tap("Patients");
            Assert.Contains("Bernard", Screen.Show());

            // A partial lowercase text still matches the capitalised name, while the other patient
            // is filtered out.
            Screen.Type("SearchBar", "dupo");
            var list = Screen.Show();
            Assert.Contains("Dupont", list);
            Assert.DoesNotContain("Bernard", list);

            Screen.Tap("Liste d'attente");
            var queue = Screen.Show();
            Assert.Contains("Bernard", queue);
            Assert.DoesNotContain("Dupont", queue);
        }

        [Fact]
        public async Task ANewPatientAndAnEditedOneAreSavedOnTheServerAndEachOpensItsFile()
        {
            await using var server = await TestServer();
            await server.Post("Patient", new PatientEditModelApi(new Patient { LastName = "Bernard", FirstName = "Jules" }, new PhysicianPatientRelation()));
            MainPhone.SignIn(server);
            Screen.Tap("Nouveau patient");
            // The names are set on the view model rather than typed; Valider then saves the
            // patient and opens the new tabbed patient page.
            var vm = MainPhone.Vm<PatientEditViewModel>();
            vm.Patient.LastName = "Dupont";
            vm.Patient.FirstName = "Léa";
            Screen.Tap("Valider");
            Assert.Contains("PatientTabbedView \"Dupont Léa\"", Screen.Show());
            Assert.Contains("Dupont", await server.Held("OfficePatient"));

            Screen.Back();
            Screen.Tap("Patients");
            Screen.Tap("Bernard Jules");
            Screen.Tap("Modifier");
            Screen.Type("Bernard", "Bernardi");
            Screen.Tap("Valider");
            Assert.Contains("Bernardi", await server.Held("OfficePatient"));
            // After the edit, the dump starts with the patient's tabbed page inside the navigation
            // page rather than the list.
            Assert.StartsWith("== NavigationPageBase > PatientTabbedView", Screen.Show());
        }

        private static Task<Support.TestServer> TestServer() => Support.TestServer.StartAsync();
    }
}
