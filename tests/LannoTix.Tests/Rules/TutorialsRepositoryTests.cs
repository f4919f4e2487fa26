/*
 * Checks TutorialsRepository's one-day cache using three test doubles: a settable clock registered
 * in MobileUnity as IDateTimeService, an IConnectivity that is always online, and a web service
 * that counts its calls. A forced Get fetches the tree. A plain Get 23 hours later returns the
 * same tree without a call, and one made two hours after that, 25 hours in all, fetches again.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Repositories;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Plugin.Connectivity.Abstractions;
using Xunit;

namespace LannoTix.Tests.Rules
{
    public class TutorialsRepositoryTests
    {
        private class Clock : IDateTimeService
        {
            public DateTime Now { get; set; }
            public DateTime NowUnspecified => DateTime.SpecifyKind(Now, DateTimeKind.Unspecified);
        }

        private class Online : IConnectivity
        {
            public bool IsConnected => true;
            /// <summary>
            /// The event accessors do nothing, since connectivity never changes in this test.
            /// </summary>
            public event ConnectivityChangedEventHandler ConnectivityChanged { add { } remove { } }
        }

        private class TutorialsWebService : ITutorialsWebService
        {
            /// <summary>
            /// Counts calls to All, so the test can tell a cached answer from a new fetch.
            /// </summary>
            public int Calls;
            public IRestService Client => null;
            public bool IsSuccess => true;
            public string Message => null;
            public HttpStatusCode Status => HttpStatusCode.OK;

            public Task<Node<DocumentationTitleApi>> All()
            {
                Calls++;
                return Task.FromResult(new Node<DocumentationTitleApi> { Source = new DocumentationTitleApi { Title = "Agenda" } });
            }
        }

        [Fact]
        public async Task TheTreeIsKeptADayUnlessARefreshIsForced()
        {
            var clock = new Clock { Now = new DateTime(2024, 3, 4, 9, 0, 0) };
            // Registered before the repository is built; the repository's constructor takes no
            // clock.
            MobileUnity.RegisterInstance<IDateTimeService>(clock);
            var service = new TutorialsWebService();
            var repository = new TutorialsRepository(service, new Online());

            var fetched = await repository.Get(true);
            // 23 hours is inside the one-day window, so the cached tree comes back and no call is
            // made.
            clock.Now = clock.Now.AddHours(23);
            Assert.Same(fetched, await repository.Get(false));
            Assert.Equal(1, service.Calls);

            // 23 + 2 = 25 hours is past a day, so the tree is fetched again.
            clock.Now = clock.Now.AddHours(2);
            Assert.NotSame(fetched, await repository.Get(false));
            Assert.Equal(2, service.Calls);
        }
    }
}
