using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FormsPlatform;
using LannoTix.Desktop;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xunit;

namespace LannoTix.Tests.Desktop
{
    /// <summary>
    /// The desktop program started as its window starts it, on the headless WPF platform, against the
    /// server stand-in with its seed, in an empty app-data folder.
    /// </summary>
    public class DesktopSignInTests
    {
        [Fact]
        public async Task AWrongPasswordShowsTheMessageThenTheSeededAccountReachesTheHome()
        {
            var dir = LannoTix.Tests.Support.TestServer.RepoRoot;
            var server = LannoTix.Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--seed", Path.Combine(dir, "stubs/Server/seed.json") });
            await server.StartAsync();
            Environment.SetEnvironmentVariable("LANNOTIX_BASE_URL", server.Urls.First() + "/");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
            try
            {
                HeadlessPlatform.Init(Device.WPF);
                new MainWindow();
                HeadlessPlatform.RunUntilIdle();
                Assert.StartsWith("== LoginView", Screen.Show());

                Screen.Type("LoginEntry", "kine.martin");
                Screen.Type("PasswordEntry", "mauvais");
                Screen.Tap("Se connecter");
                Assert.Contains("Identifiant ou mot de passe incorrect.", Screen.Show());

                Screen.Type("PasswordEntry", "motdepasse");
                Screen.Tap("Se connecter");
                Assert.Contains("WpfHomeView", Screen.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANNOTIX_BASE_URL", null);
                await server.DisposeAsync();
            }
        }
    }
}
