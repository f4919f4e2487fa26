/*
 * Exposes read-only app and device details: app type, version name, device model, user, domain, OS
 * and manufacturer.
 */
using LannoTix.Models.Api;

namespace LannoTix.Interfaces
{ 
  public interface IAppInfo
  {
    AppType AppType { get; } 
    string VersionName { get;}
    string DeviceModel { get;}
    string DeviceUserName { get; }
    string DeviceDomainName { get; }
    string OsVersion { get; }
    string Manufacturer { get; }
  }
}
