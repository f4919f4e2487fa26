// Stand-in for Plugin.Permissions (CrossPermissions, BasePermission, SmsPermission): the device keeps
// a status per permission and asks the user what a request gets.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        private static readonly string Mode = Environment.GetEnvironmentVariable("LANNOTIX_PERMISSIONS");

        public static IPermissions Current { get; } = new HostPermissions();

        /// <summary>
        /// Host knob: the device's dialog for a permission, which ends when the user has answered it (the Android
        /// stand-in sets it). Without one, a request gets Answer at once.
        /// </summary>
        public static Func<Permission, Task> Ask { get; set; }

        /// <summary>Host knob: the answer to a request where no device asks (LANNOTIX_PERMISSIONS=denied refuses, otherwise granted).</summary>
        public static PermissionStatus Answer { get; set; } = Mode == "denied" ? PermissionStatus.Denied : PermissionStatus.Granted;

        /// <summary>
        /// Host knob: the status of each permission as the device holds it. A permission not listed was
        /// never asked: Granted when LANNOTIX_PERMISSIONS=granted, Denied otherwise.
        /// </summary>
        public static Dictionary<Permission, PermissionStatus> Statuses { get; } = new Dictionary<Permission, PermissionStatus>();

        internal static PermissionStatus StatusOf(Permission permission)
        {
            lock (Statuses)
            {
                return Statuses.TryGetValue(permission, out var status) ? status
                    : Mode == "granted" ? PermissionStatus.Granted : PermissionStatus.Denied;
            }
        }
    }

    public class BasePermission
    {
        internal readonly Permission Permission;

        public BasePermission(Permission permission)
        {
            Permission = permission;
        }
    }

    public class SmsPermission : BasePermission
    {
        public SmsPermission() : base(Permission.Sms)
        {
        }
    }

    internal class HostPermissions : IPermissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(CrossPermissions.StatusOf(permission));
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
        {
            return CheckPermissionStatusAsync(new T().Permission);
        }

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            var permission = new T().Permission;
            return Request(permission);
        }

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                results[permission] = await Request(permission);
            }
            return results;
        }

        /// <summary>As on Android: true once the user has refused the permission.</summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            bool refused;
            lock (CrossPermissions.Statuses)
            {
                refused = CrossPermissions.Statuses.TryGetValue(permission, out var status) && status == PermissionStatus.Denied;
            }
            return Task.FromResult(refused);
        }

        public bool OpenAppSettings()
        {
            Console.WriteLine("[device] app settings");
            return true;
        }

        private static async Task<PermissionStatus> Request(Permission permission)
        {
            var status = CrossPermissions.StatusOf(permission);
            if (status == PermissionStatus.Granted)
            {
                return status;
            }
            if (CrossPermissions.Ask != null)
            {
                await CrossPermissions.Ask(permission);
                return CrossPermissions.StatusOf(permission);
            }
            status = CrossPermissions.Answer;
            lock (CrossPermissions.Statuses)
            {
                CrossPermissions.Statuses[permission] = status;
            }
            Console.WriteLine($"[device] permission {permission}: {status}");
            return status;
        }
    }
}
