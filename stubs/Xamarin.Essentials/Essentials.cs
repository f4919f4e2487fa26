// Stand-in for the Xamarin.Essentials members the code uses (the served 1.8.1 throws off a device):
// each call is handed to the host: a picked photo is the file the host names, a browser open and the
// screen state are printed, permissions are asked of the user by the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        /// <summary>Host knob: the file each pick or capture returns (start value LANNOTIX_PICK_FILE); null cancels.</summary>
        public static string NextFile { get; set; } = Environment.GetEnvironmentVariable("LANNOTIX_PICK_FILE");

        public static Task<FileResult> PickPhotoAsync() => Take("photo picker");

        public static Task<FileResult> CapturePhotoAsync() => Take("camera");

        private static Task<FileResult> Take(string what)
        {
            var path = NextFile;
            Console.WriteLine($"[device] {what}: {path ?? "cancelled"}");
            return Task.FromResult(path == null ? null : new FileResult(path));
        }
    }

    public class FileResult
    {
        private readonly string _fullPath;

        public FileResult(string fullPath)
        {
            _fullPath = fullPath;
        }

        public string FileName => Path.GetFileName(_fullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(_fullPath));
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine($"[device] browser: {uri}");
            return Task.CompletedTask;
        }
    }

    public static class FileSystem
    {
        private static readonly Lazy<string> Cache = new Lazy<string>(() => Directory.CreateDirectory(
            Environment.GetEnvironmentVariable("LANNOTIX_CACHE_DIR") ?? Path.Combine(Path.GetTempPath(), "lannotix-cache")).FullName);

        /// <summary>The app's cache folder: LANNOTIX_CACHE_DIR, or lannotix-cache in the temp folder.</summary>
        public static string CacheDirectory => Cache.Value;
    }

    public static class DeviceDisplay
    {
        private static bool _keepScreenOn;

        public static bool KeepScreenOn
        {
            get => _keepScreenOn;
            set
            {
                if (_keepScreenOn == value) return;
                _keepScreenOn = value;
                Console.WriteLine($"[device] keep screen on: {value}");
            }
        }
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public static class Permissions
    {
        private static readonly string Mode = Environment.GetEnvironmentVariable("LANNOTIX_PERMISSIONS");

        /// <summary>
        /// Host knob: the device's dialog for a permission (by type), which ends when the user has answered it (the
        /// Android stand-in sets it). Without one, a request gets Answer at once.
        /// </summary>
        public static Func<Type, Task> Ask { get; set; }

        /// <summary>Host knob: the answer to a request where no device asks (LANNOTIX_PERMISSIONS=denied refuses, otherwise granted).</summary>
        public static PermissionStatus Answer { get; set; } = Mode == "denied" ? PermissionStatus.Denied : PermissionStatus.Granted;

        /// <summary>
        /// Host knob: the status of each permission (by type, e.g. typeof(Permissions.Photos)). One not
        /// listed was never asked: Granted when LANNOTIX_PERMISSIONS=granted, Denied otherwise.
        /// </summary>
        public static Dictionary<Type, PermissionStatus> Statuses { get; } = new Dictionary<Type, PermissionStatus>();

        public static Task<PermissionStatus> CheckStatusAsync<T>() where T : BasePermission, new()
        {
            return Task.FromResult(StatusOf(typeof(T)));
        }

        public static async Task<PermissionStatus> RequestAsync<T>() where T : BasePermission, new()
        {
            var status = StatusOf(typeof(T));
            if (status != PermissionStatus.Granted && Ask != null)
            {
                await Ask(typeof(T));
                return StatusOf(typeof(T));
            }
            if (status != PermissionStatus.Granted)
            {
                status = Answer;
                lock (Statuses)
                {
                    Statuses[typeof(T)] = status;
                }
                Console.WriteLine($"[device] permission {typeof(T).Name}: {status}");
            }
            return status;
        }

        private static PermissionStatus StatusOf(Type permission)
        {
            lock (Statuses)
            {
                return Statuses.TryGetValue(permission, out var status) ? status
                    : Mode == "granted" ? PermissionStatus.Granted : PermissionStatus.Denied;
            }
        }

        public abstract class BasePermission
        {
        }

        public class Photos : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }

        public class ContactsRead : BasePermission
        {
        }

        public class ContactsWrite : BasePermission
        {
        }
    }
}
