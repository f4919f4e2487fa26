using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Telephony;
using LannoTix.Interfaces;
using LannoTix.Models.Local;
using Plugin.CurrentActivity;

namespace LannoTix.AndroidSMS.Dependencies
{
  /// <summary>
  /// Sends the SMS through the phone's SmsManager, on the SIM chosen, and asks the permissions this needs. The
  /// answers to the permission dialogs come back through OnRequestPermissionsResult, which MainActivity forwards.
  /// </summary>
  public class DeviceSmsServiceImplementation : IDeviceSmsService
  {
    private const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
    private const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
    // The actions MainActivity registers its sent and delivered receivers for.
    private const string SmsSent = "android.provider.Telephony.SMS_SENT";
    private const string SmsDelivered = "android.provider.Telephony.SMS_DELIVER";
    private const int PhoneStateRequestCode = 1;
    private const int NotificationsRequestCode = 2;

    private readonly Dictionary<int, TaskCompletionSource<bool>> _requests = new Dictionary<int, TaskCompletionSource<bool>>();

    private static TelephonyManager Telephony => (TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);

    private static SubscriptionManager Subscriptions => (SubscriptionManager)Application.Context.GetSystemService(Context.TelephonySubscriptionService);

    public bool HasReadPhoneStatePermission() => Application.Context.CheckSelfPermission(ReadPhoneState) == Permission.Granted;

    public bool HasRequestIgnoreBatteryOptimizations()
    {
      var powerManager = (PowerManager)Application.Context.GetSystemService(Context.PowerService);
      return powerManager.IsIgnoringBatteryOptimizations(Application.Context.PackageName);
    }

    /// <summary>
    /// Below Android 13 notifications need no permission.
    /// </summary>
    public Task<bool> HasNotificationPermission() =>
      Task.FromResult(Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu || Application.Context.CheckSelfPermission(PostNotifications) == Permission.Granted);

    public Task<bool> RequestPhoneStatePermission() => Request(ReadPhoneState, PhoneStateRequestCode);

    public async Task<bool> RequestNotifications() => await HasNotificationPermission() || await Request(PostNotifications, NotificationsRequestCode);

    /// <summary>
    /// Opens the system dialog that exempts the app from battery optimizations. The user answers it later, so this
    /// returns the state as it is now.
    /// </summary>
    public Task<bool> RequestIgnoreBatteryOptimizationsPermission()
    {
      if (!HasRequestIgnoreBatteryOptimizations())
      {
        var packageUri = Android.Net.Uri.Parse("package:" + Application.Context.PackageName);
        Application.Context.StartActivity(new Intent(Settings.ActionRequestIgnoreBatteryOptimizations, packageUri));
      }

      return Task.FromResult(HasRequestIgnoreBatteryOptimizations());
    }

    /// <summary>
    /// True at once when granted; otherwise the system dialog asks the user and the task ends with the answer.
    /// </summary>
    private Task<bool> Request(string permission, int requestCode)
    {
      if (Application.Context.CheckSelfPermission(permission) == Permission.Granted)
      {
        return Task.FromResult(true);
      }

      var request = new TaskCompletionSource<bool>();
      lock (_requests)
      {
        _requests[requestCode] = request;
      }

      CrossCurrentActivity.Current.Activity.RequestPermissions(new[] { permission }, requestCode);
      return request.Task;
    }

    public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
    {
      TaskCompletionSource<bool> request;
      lock (_requests)
      {
        if (!_requests.Remove(requestCode, out request))
        {
          return;
        }
      }

      request.TrySetResult(grantResults.Length > 0 && grantResults.All(x => x == Permission.Granted));
    }

    public bool CanSendSms() => Telephony.SimState == SimState.Ready;

    public bool IsAirPlaneOn() => Settings.Global.GetInt(Application.Context.ContentResolver, Settings.Global.AirplaneModeOn) != 0;

    public bool HasSignal() => Telephony.SignalStrength?.Level > 0;

    /// <summary>
    /// Reading the SIM cards needs READ_PHONE_STATE; without it none is counted.
    /// </summary>
    public int NbSimCard() => HasReadPhoneStatePermission() ? Subscriptions.ActiveSubscriptionInfoCount : 0;

    /// <summary>
    /// Sends from the SIM chosen in the SMS settings.
    /// </summary>
    public void SendSms(string phoneNumber, string message) => SendSms(phoneNumber, message, UserSettings.Current?.SelectedSim ?? 0);

    /// <summary>
    /// simNb counts the active SIM cards in slot order from 0; with one card, or a number past the last, the default
    /// SIM sends. A long text goes as a multipart SMS. The sent and delivered reports of each part are broadcast to
    /// MainActivity's receivers.
    /// </summary>
    public void SendSms(string phoneNumber, string message, int simNb)
    {
      var sims = NbSimCard() > 1 ? Subscriptions.ActiveSubscriptionInfoList.OrderBy(x => x.SimSlotIndex).ToList() : null;
      var smsManager = sims != null && simNb >= 0 && simNb < sims.Count
        ? SmsManager.GetSmsManagerForSubscriptionId(sims[simNb].SubscriptionId)
        : SmsManager.Default;

      var sent = PendingIntent.GetBroadcast(Application.Context, 0, new Intent(SmsSent), PendingIntentFlags.Immutable);
      var delivered = PendingIntent.GetBroadcast(Application.Context, 0, new Intent(SmsDelivered), PendingIntentFlags.Immutable);

      var parts = smsManager.DivideMessage(message);
      if (parts.Count == 1)
      {
        smsManager.SendTextMessage(phoneNumber, null, message, sent, delivered);
      }
      else
      {
        smsManager.SendMultipartTextMessage(phoneNumber, null, parts, parts.Select(x => sent).ToList(), parts.Select(x => delivered).ToList());
      }
    }
  }
}
