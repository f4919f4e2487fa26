using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Mobile.Core.Services;

namespace LannoTix.Tests.Support
{
    /// <summary>
    /// The server stand-in with its seed, in-process on a free loopback port; the programs reach it
    /// through LANNOTIX_BASE_URL (and RestServiceBase.BaseUrl for clients made before a start).
    /// Each test gets a new app-data folder (XDG_CONFIG_HOME).
    /// </summary>
    public sealed class TestServer : IAsyncDisposable
    {
        public static readonly string RepoRoot = FindRoot();

        public WebApplication App { get; private set; }
        public string Url { get; private set; }

        public static async Task<TestServer> StartAsync()
        {
            var app = LannoTix.Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--seed", Path.Combine(RepoRoot, "stubs/Server/seed.json") });
            await app.StartAsync();
            var server = new TestServer { App = app, Url = app.Urls.First() + "/" };
            Environment.SetEnvironmentVariable("LANNOTIX_BASE_URL", server.Url);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
            RestServiceBase.BaseUrl = server.Url;
            return server;
        }

        public async ValueTask DisposeAsync()
        {
            Environment.SetEnvironmentVariable("LANNOTIX_BASE_URL", null);
            await App.DisposeAsync();
        }

        /// <summary>The checkout this file was built from, wherever the build output went.</summary>
        private static string FindRoot([CallerFilePath] string file = null) => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "../../.."));
    }
}
