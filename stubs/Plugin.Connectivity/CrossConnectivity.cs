// Stand-in for Plugin.Connectivity (CrossConnectivity): the device is connected when the appointments
// server (LANNOTIX_BASE_URL) accepts a TCP connection, unless the host forces a state.
using System;
using System.Net.Sockets;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        private static readonly HostConnectivity _current = new HostConnectivity();

        public static IConnectivity Current => _current;

        /// <summary>
        /// Host knob: true/false forces the network on/off, null goes back to probing the server
        /// (start value from LANNOTIX_NETWORK=online|offline). A change raises ConnectivityChanged.
        /// </summary>
        public static void Force(bool? connected)
        {
            _current.Forced = connected;
            _ = _current.IsConnected;
        }
    }

    internal class HostConnectivity : IConnectivity
    {
        private readonly object _lock = new object();
        private bool? _last;

        internal bool? Forced = Environment.GetEnvironmentVariable("LANNOTIX_NETWORK") == "offline" ? false
            : Environment.GetEnvironmentVariable("LANNOTIX_NETWORK") == "online" ? (bool?)true : null;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        public bool IsConnected
        {
            get
            {
                var connected = Forced ?? Probe();
                bool changed;
                lock (_lock)
                {
                    changed = _last.HasValue && _last != connected;
                    _last = connected;
                }
                if (changed)
                {
                    ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
                }
                return connected;
            }
        }

        private static bool Probe()
        {
            var url = Environment.GetEnvironmentVariable("LANNOTIX_BASE_URL");
            var uri = new Uri(string.IsNullOrEmpty(url) ? "https://appointments.example/" : url);
            try
            {
                using (var client = new TcpClient())
                {
                    return client.ConnectAsync(uri.Host, uri.Port).Wait(1000) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
