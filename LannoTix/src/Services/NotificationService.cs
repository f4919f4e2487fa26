/*
 * Relays notifications raised through RaiseNotificationReceived to NotificationReceived
 * subscribers, which are kept in a WeakEventManager.
 */
using System;
using System.Reflection;
using LannoTix.Helpers;

namespace LannoTix.Services
{
    internal static class NotificationService
    {
        static NotificationService()
        {
            // This handler forwards connectivity changes into a manager kept apart from
            // NotificationReceived subscribers.
            Plugin.Connectivity.CrossConnectivity.Current.ConnectivityChanged += (s, e) => ConnectivityManager.HandleEvent(s, s, e);
        }

        /// <summary>
        /// Field initializers run before the static constructor body, so both managers exist before
        /// the connectivity handler can fire.
        /// </summary>
        private static readonly WeakEventManager Manager = new WeakEventManager();
        private static readonly WeakEventManager ConnectivityManager = new WeakEventManager();
        public static event NotificationEventHandler NotificationReceived
        {
            // Handlers are stored as target plus method, and a static handler is stored with a
            // null Target.
            add => Manager.Add(value.Target, value.GetMethodInfo());
            remove => Manager.Remove(value.Target, value.GetMethodInfo());
        }

        public static void RaiseNotificationReceived(string title, string message, Action action)
        {
            // A fresh object is passed as the sender on each raise.
            Manager.HandleEvent(new object(), title, message, action);
        }

        public delegate void NotificationEventHandler(string title, string message, Action action);
    }
}
