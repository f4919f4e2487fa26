/*
 * Device SMS contract covering asynchronous permission requests, airplane-mode and signal checks,
 * the SIM card count, and sending messages.
 */
using System.Threading.Tasks;

namespace LannoTix.Interfaces
{
  public interface IDeviceSmsService
  {
    Task<bool> RequestPhoneStatePermission();
    Task<bool> RequestIgnoreBatteryOptimizationsPermission();
    Task<bool> RequestNotifications();
    void SendSms(string phoneNumber, string message);
    bool IsAirPlaneOn();
    bool HasSignal();
    /// <summary>
    /// This SendSms overload adds a SIM number argument.
    /// </summary>
    void SendSms(string phoneNumber, string message, int simNb);
    bool CanSendSms();
    int NbSimCard();
    bool HasReadPhoneStatePermission();
    bool HasRequestIgnoreBatteryOptimizations();
    Task<bool> HasNotificationPermission();
  }
}
