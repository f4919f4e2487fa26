/*
 * Runs the app's web-service classes against the test server. IAsyncLifetime starts a fresh server
 * for each test and disposes of it afterwards. SignIn posts the seeded credentials from a SignedIn
 * client and keeps the returned token, which GetToken then hands to every later call. Each web
 * service under test is built over that client. The tests cover sign-in and token checks, a
 * patient round trip, a refused delete, and the not-modified answer for parameters.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Tests.Support;
using LannoTix.WebServices;
using Xunit;

namespace LannoTix.Tests.Server
{
    /// <summary>
    /// The app's web services against the server stand-in, started with its seed on a free
    /// loopback port.
    /// </summary>
    [Collection("RestServiceBase.BaseUrl")]
    public class ServerTests : IAsyncLifetime
    {
        private TestServer _server;

        /// <summary>
        /// The app's client, holding the token it signed in with where the app keeps it in its
        /// settings.
        /// </summary>
        private class SignedIn : AuthRestService
        {
            /// <summary>
            /// Null until a sign-in succeeds; a refused sign-in leaves it null.
            /// </summary>
            public string Token;

            protected override string GetToken() => Token;
        }

        public async Task InitializeAsync()
        {
            _server = await TestServer.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await _server.DisposeAsync();
        }

        private static async Task<SignedIn> SignIn()
        {
            var client = new SignedIn();
            // A refused sign-in returns null, and ?. turns that into a null token instead of an
            // exception.
            client.Token = (await client.Post("kine.martin", "motdepasse"))?.Token;
            return client;
        }

        [Fact]
        public async Task SignInGivesATokenTheServerAcceptsAndAWrongPasswordNone()
        {
            var client = await SignIn();
            Assert.True(client.IsSuccess);
            Assert.True(await client.TestToken());

            var intruder = new SignedIn();
            Assert.Null(await intruder.Post("kine.martin", "mauvais"));
            Assert.Equal("Identifiant ou mot de passe incorrect.", intruder.GetErrorMessage());
            intruder.Token = "inconnu";
            // A token the server never issued is refused.
            Assert.False(await intruder.TestToken());
        }

        [Fact]
        public async Task APatientCreatedByTheAppComesBackFromTheServer()
        {
            var service = new PatientWebService(await SignIn());
            var patient = new Patient { LastName = "Lefèvre", FirstName = "Anne" };
            patient.PhoneNumbers.Add(new PhoneNumber { Phone = "0612345678", PhoneNumberType = PhoneNumberType.Mobile });
            var summary = await service.Create(new PatientEditModelApi(patient, new PhysicianPatientRelation { Motive = "Entorse" }));

            // The default date asks for relations since the earliest time. Single passes because
            // this is the only relation the fresh server holds for the account.
            var relation = Assert.Single(await service.LastRelations(default(DateTime)));
            Assert.Equal(summary.Id, relation.PatientId);
            // The physician id comes from the signed-in account; the request does not set it.
            Assert.Equal("ph-martin", relation.PhysicianId);
            Assert.Equal("Entorse", relation.Motive);
            Assert.Equal("Lefèvre", relation.Patient.LastName);
            Assert.Equal("0612345678", Assert.Single(relation.Patient.PhoneNumbers).Phone);
        }

        [Fact]
        public async Task AWebServiceKeepsTheStatusAndTextOfARefusal()
        {
            var notes = new NoteWebService(await SignIn());
            await notes.Delete(12345, false);
            Assert.False(notes.IsSuccess);
            Assert.Equal(HttpStatusCode.NotFound, notes.Status);
            // The refusal's status and text stay on the service after the call.
            Assert.Equal("Note introuvable.", notes.Message);
        }

        [Fact]
        public async Task ParametersAlreadyHeldComeBackAsNotModified()
        {
            var service = new ParametersWebService(await SignIn());
            var parameters = await service.GetIfNewer(default(DateTime));
            Assert.True(service.IsSuccess);

            // Passing back the date just received gives a 304, a null result and a false success
            // flag.
            Assert.Null(await service.GetIfNewer(parameters.LastModificationDate));
            Assert.False(service.IsSuccess);
            Assert.Equal(HttpStatusCode.NotModified, service.Status);
        }
    }
}
