using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using Microsoft.AspNetCore.Builder;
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
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs/Server/seed.json")))
                dir = Path.GetDirectoryName(dir);
            var server = LannoTix.Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--seed", Path.Combine(dir, "stubs/Server/seed.json") });
            await server.StartAsync();
            Environment.SetEnvironmentVariable("LANNOTIX_BASE_URL", server.Urls.First() + "/");
            try
            {
                // Launched by name, as the host does.
                var activity = Type.GetType("LannoTix.Droid.MainActivity, LannoTix.Android", true);
                Phone.Install(activity.Assembly, Path.Combine(AppContext.BaseDirectory, "LannoTix.Android", "AndroidManifest.xml"),
                    Directory.CreateTempSubdirectory().FullName);
                Phone.SetPermission("POST_NOTIFICATIONS", false);
                Phone.Launch(activity);
                HeadlessPlatform.RunUntilIdle();
                Assert.StartsWith("== LoginView", Screen.Show());

                Screen.Type("LoginEntry", "kine.martin");
                Screen.Type("PasswordEntry", "motdepasse");
                Screen.Tap("Se connecter");
                // The first sign-in goes through the settings, then offers the notifications.
                Screen.Tap("Valider");
                Screen.Tap("Retour");

                var home = Screen.Show();
                Assert.Contains("HomeView \"MonRdvKiné\"", home);
                Assert.All(new[] { "Agenda", "Patients", "Documents", "Notes", "RDV à confirmer", "Notifications", "Nouveau RDV", "QR Codes" },
                    tile => Assert.Contains("Label: " + tile + "\n", home.Replace("\r", "")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANNOTIX_BASE_URL", null);
                await server.DisposeAsync();
            }
        }
    }
}
