// Stand-in for Plugin.Connectivity.Abstractions: the connectivity contract the code resolves.
using System;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Lacks the library's reachability, connection-type and bandwidth members.
    /// </summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }

        event ConnectivityChangedEventHandler ConnectivityChanged;
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);
}
