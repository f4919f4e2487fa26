using System.Threading.Tasks;
using FormsPlatform;
using LannoTix.Desktop;
using LannoTix.Tests.Support;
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
            await using (await TestServer.StartAsync())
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
        }
    }
}
