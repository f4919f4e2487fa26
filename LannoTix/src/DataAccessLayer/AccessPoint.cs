/*
 * Maps three ApiAccessPoint values to relative "api/..." route strings; the indexer throws
 * KeyNotFoundException for any value without an entry.
 */
using System.Collections.Generic;

namespace LannoTix.DataAccessLayer
{
    public class AccessPoint
    {
        public static readonly Dictionary<ApiAccessPoint, string> ApiName  = new Dictionary<ApiAccessPoint, string>
        {
            { ApiAccessPoint.Error, "api/error" },
            { ApiAccessPoint.Contact, "api/contact" },
            { ApiAccessPoint.Account, "api/account"},
        };
    }
}
