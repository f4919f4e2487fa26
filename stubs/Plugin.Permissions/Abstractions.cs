// Stand-in for Plugin.Permissions.Abstractions: the permission contract and its enums.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions;

namespace Plugin.Permissions.Abstractions
{
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();

        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);

        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);

        bool OpenAppSettings();
    }

    /// <summary>
    /// The library has many more permissions, and Disabled, Restricted and Unknown statuses.
    /// </summary>
    public enum Permission
    {
        Sms,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }
}
