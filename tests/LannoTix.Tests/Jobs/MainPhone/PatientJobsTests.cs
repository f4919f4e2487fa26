using System.Threading.Tasks;
using FormsPlatform;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.ViewModels.Patients;
using Xunit;

namespace LannoTix.Tests.Jobs.MainPhone
{
    /// <summary>B3 patients list and waiting list, B4 create / edit a patient.</summary>
    public class PatientJobsTests
    {
        [Fact]
        public async Task ThePatientsListShowsTheSyncedPatientsAndTheSearchKeepsThoseNamed()
        {
            await using var server = await TestServer();
            await server.Post("Patient", new PatientEditModelApi(new Patient { LastName = "Dupont", FirstName = "Léa" }, new PhysicianPatientRelation()));
            await server.Post("Patient", new PatientEditModelApi(new Patient { LastName = "Bernard", FirstName = "Jules" }, new PhysicianPatientRelation()));
            await MainPhone.SignIn(server);
            Screen.Tap("Patients");
            Assert.Contains("Bernard", Screen.Show());

            Screen.Type("SearchBar", "dupo");
            var list = Screen.Show();
            Assert.Contains("Dupont", list);
            Assert.DoesNotContain("Bernard", list);
        }

        [Fact]
        public async Task ANewPatientIsSavedOnTheServerAndOpensItsFile()
        {
            await using var server = await TestServer();
            await MainPhone.SignIn(server);
            Screen.Tap("Nouveau patient");
            var vm = MainPhone.Vm<PatientEditViewModel>();
            vm.Patient.LastName = "Dupont";
            vm.Patient.FirstName = "Léa";
            Screen.Tap("Valider");
            Assert.Contains("PatientTabbedView", Screen.Show());
            Assert.Contains("Dupont", await server.Held("OfficePatient"));
        }

        private static Task<Support.TestServer> TestServer() => Support.TestServer.StartAsync();
    }
}
