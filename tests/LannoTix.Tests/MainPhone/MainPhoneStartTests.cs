using System.Threading.Tasks;
using FormsPlatform;
using Xunit;

namespace LannoTix.Tests.MainPhone
{
    /// <summary>
    /// The main phone program launched through its activity on the Android stand-in, against the server stand-in
    /// with its seed, in an empty app storage.
    /// </summary>
    public class MainPhoneStartTests
    {
        [Fact]
        public async Task TheSeededAccountSignsInAndReachesTheHomeWithTheMainBuildTiles()
        {
            // The first sign-in goes through the settings, then offers the notifications.
            await using var server = await Jobs.MainPhone.MainPhone.SignIn();

            var home = Screen.Show();
            Assert.Contains("HomeView \"MonRdvKiné\"", home);
            Assert.All(new[] { "Agenda", "Patients", "Documents", "Notes", "RDV à confirmer", "Notifications", "Nouveau RDV", "QR Codes" },
                tile => Assert.Contains("Label: " + tile + "\n", home.Replace("\r", "")));
        }
    }
}
