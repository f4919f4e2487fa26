// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes: an analytics service, so what the app
// sends is recorded in memory, and only for the services that were started.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly HashSet<Type> Started = new HashSet<Type>();

        /// <summary>
        /// This stub ignores the app secret, so any secret starts the listed services, unlike App
        /// Center, which uses the secret to identify the app that receives the data.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            lock (Started)
            {
                Started.UnionWith(services);
            }
        }

        internal static bool IsStarted(Type service)
        {
            lock (Started)
            {
                return Started.Contains(service);
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>The events sent, in order.</summary>
        public static readonly List<(string Name, IDictionary<string, string> Properties)> Sent = new List<(string, IDictionary<string, string>)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Analytics)))
            {
                return;
            }
            lock (Sent)
            {
                Sent.Add((name, properties));
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>The errors sent, in order.</summary>
        public static readonly List<(Exception Error, IDictionary<string, string> Properties)> Sent = new List<(Exception, IDictionary<string, string>)>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Crashes)))
            {
                return;
            }
            lock (Sent)
            {
                Sent.Add((exception, properties));
            }
        }
    }
}
