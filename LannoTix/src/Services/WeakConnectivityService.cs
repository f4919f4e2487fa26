/*
 * Rebroadcasts platform connectivity changes to handlers registered through a WeakEventManager,
 * passing on the original sender and event args.
 */
using System.Reflection;
using LannoTix.Helpers;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace LannoTix.Services
{
    internal static class WeakConnectivityService
    {
        static WeakConnectivityService()
        {
            CrossConnectivity.Current.ConnectivityChanged += (s, e) => Manager.HandleEvent(s, s, e);
        }

        private static readonly WeakEventManager Manager = new WeakEventManager();
        public static event ConnectivityChangedEventHandler ConnectivityChanged
        {
            // Handlers are kept as target plus method rather than as the delegate itself.
            add => Manager.Add(value.Target, value.GetMethodInfo());
            remove => Manager.Remove(value.Target, value.GetMethodInfo());
        }
    }
}
