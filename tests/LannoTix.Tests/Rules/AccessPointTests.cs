/*
 * Walks every ApiAccessPoint value and checks that its ApiName entry starts with "api/", so each
 * endpoint is a relative path resolved against the base URL.
 */
using System;
using LannoTix.DataAccessLayer;
using Xunit;

namespace LannoTix.Tests.Rules
{
    public class AccessPointTests
    {
        [Fact]
        public void EveryAccessPointHasARelativeEndpoint()
        {
            foreach (ApiAccessPoint point in Enum.GetValues(typeof(ApiAccessPoint)))
            {
                Assert.StartsWith("api/", AccessPoint.ApiName[point]);
            }
        }
    }
}
