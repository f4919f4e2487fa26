// Stand-in for the Android parts of the plugins: Xamarin.Essentials.Platform, Plugin.CurrentActivity,
// Plugin.Permissions' Android entry, Plugin.LocalNotifications' contract, and the renderer inits of
// FFImageLoading and PullToRefresh.
using System;
using Android.App;
using Android.Host;
using Android.OS;
using Plugin.Permissions;
using AndroidPermission = Android.Content.PM.Permission;
using PluginStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>Essentials keeps the activity to show its own screens; the Essentials stand-in shows none.</summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; }

        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        /// <summary>The activity in front, as the device's activity lifecycle tells it.</summary>
        private sealed class CurrentActivityImplementation : ICurrentActivity
        {
            public Activity Activity => Phone.Foreground;

            public void Init(Activity activity, Bundle bundle)
            {
            }
        }
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>Hands the user's answers to the plugin's state (SMS and storage permissions).</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, AndroidPermission[] grantResults)
        {
            for (var i = 0; i < permissions.Length; i++)
            {
                var group = Phone.PluginGroup(permissions[i]);
                if (group != null)
                    lock (CrossPermissions.Statuses)
                        CrossPermissions.Statuses[group.Value] = grantResults[i] == AndroidPermission.Granted ? PluginStatus.Granted : PluginStatus.Denied;
            }
        }
    }
}

namespace Plugin.LocalNotifications.Abstractions
{
    public interface ILocalNotifications
    {
        void Show(string title, string body, int id = 0);

        void Show(string title, string body, int id, DateTime notifyTime);

        void Cancel(int id);
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        /// <summary>Keeps the renderer's assembly linked in; the headless platform draws no images.</summary>
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace Refractored.XamForms.PullToRefresh.Droid
{
    public static class PullToRefreshLayoutRenderer
    {
        /// <summary>Keeps the renderer's assembly linked in; the headless platform needs no renderer.</summary>
        public static void Init()
        {
        }
    }
}
