using System;
using System.Data.Odbc;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FormsPlatform;
using LannoTix.Desktop;
using LannoTix.Desktop.Sync;
using LannoTix.Models.Local;
using Xamarin.Forms;

namespace LannoTix.Tests.Support
{
    /// <summary>
    /// The desktop program started as its window starts it (as stubs/WpfHost does), against the server stand-in and,
    /// when asked, beside the practice database stand-in (stubs/PracticeDb/vega.sql) that LANNOTIX_VEGA_DB announces;
    /// SignIn signs in as kine.martin. The settings statics and app folder the previous program left are cleared first and last.
    /// </summary>
    public sealed class DesktopProgram : IAsyncDisposable
    {
        public TestServer Server { get; private set; }

        /// <summary>The server started; the program starts on SignIn.</summary>
        public static async Task<DesktopProgram> StartAsync(bool withPracticeDb = false)
        {
            var desktop = new DesktopProgram { Server = await TestServer.StartAsync() };
            Reset();
            Environment.SetEnvironmentVariable(BridgeService.VegaDbVariable, withPracticeDb ? PracticeDb() : null);
            return desktop;
        }

        /// <summary>Starts the program and signs in with the form, which leads to the desktop home.</summary>
        public void SignIn()
        {
            HeadlessPlatform.Init(Device.WPF);
            new MainWindow();
            HeadlessPlatform.RunUntilIdle();
            Screen.Type("LoginEntry", "kine.martin");
            Screen.Type("PasswordEntry", "motdepasse");
            Screen.Tap("Se connecter");
        }

        /// <summary>The practice database built in a new folder through ODBC, as create.sh builds it; its connection string.</summary>
        private static string PracticeDb([CallerFilePath] string file = null)
        {
            var connectionString = $"Driver=SQLite3;Database={Path.Combine(Directory.CreateTempSubdirectory("vega").FullName, "vega.db")}";
            using var connection = new OdbcConnection(connectionString);
            connection.Open();
            // The driver runs a script of several statements only when it does not open on a comment.
            var script = File.ReadAllText(Path.Combine(Path.GetDirectoryName(file), "../../../stubs/PracticeDb/vega.sql"));
            new OdbcCommand(script.Substring(script.IndexOf("CREATE")), connection).ExecuteNonQuery();
            return connectionString;
        }

        /// <summary>The app's folder is fixed once a process (DesktopFileService.Folder): emptied, it is a new install.</summary>
        private static void Reset()
        {
            foreach (var entry in new DirectoryInfo(DesktopFileService.Folder).EnumerateFileSystemInfos())
                if (entry is DirectoryInfo directory)
                    directory.Delete(true);
                else
                    entry.Delete();
            // The app's connections stay pooled by path: closed, the next sign-in opens the new files.
            SQLite.SQLiteAsyncConnection.ResetPool();
            typeof(GlobalSettings).GetProperty(nameof(GlobalSettings.Current)).SetValue(null, null);
            typeof(UserSettings).GetProperty(nameof(UserSettings.Current)).SetValue(null, null);
            typeof(App).Assembly.GetType("LannoTix.Services.NavigationService").GetField("_currentMainPage", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public async ValueTask DisposeAsync()
        {
            Reset();
            Environment.SetEnvironmentVariable(BridgeService.VegaDbVariable, null);
            await Server.DisposeAsync();
        }
    }
}
