/*
 * Declares a single call that starts a background service.
 */
namespace LannoTix.Interfaces
{
  public interface IServiceManager
  {
    void StartBackgroundService();
  }
}
