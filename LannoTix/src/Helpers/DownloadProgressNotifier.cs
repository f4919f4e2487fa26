/*
 * Lets handlers subscribe to download progress updates through a shared WeakEventManager, and
 * passes each raised update to them as a download id and its DownloadInfo.
 */
using System.Reflection;
using LannoTix.Models.Local;

namespace LannoTix.Helpers
{
    public static class DownloadProgressNotifier
    {
        private static readonly WeakEventManager Manager = new WeakEventManager();


        public delegate void DownloadProgressHandler(int id, DownloadInfo info);

        public static event DownloadProgressHandler DownloadProgressEvent
        {
            add
            {
                Manager.Add(value.Target, value.GetMethodInfo());
            }
            remove
            {
                Manager.Remove(value.Target, value.GetMethodInfo());
            }
        }

        public static void RaiseDownloadProgressEvent(int id, DownloadInfo info)
        {
            // Handlers are invoked with a null sender and the id and info packed, in that order,
            // into the argument array.
            Manager.HandleEvent(null, new object[] { id, info });
        }
    }
}
