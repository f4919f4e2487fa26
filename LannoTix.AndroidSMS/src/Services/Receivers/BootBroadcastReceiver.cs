/*
 * Restores background work after the device boots. It registers services and initializes the
 * repository. Then, only for a boot-completed intent with auto-connect enabled and a remembered
 * username, it schedules the SMS alarm, opens that user's database, loads user settings and starts
 * the background service.
 */
using Android.App;
using Android.Content;
using Android.Util;
using LannoTix.AndroidSMS.Activities;
using LannoTix.AndroidSMS.Dependencies;
using LannoTix.AndroidSMS.Helpers;
using LannoTix.DataAccessLayer;
using LannoTix.Models.Local;
using LannoTix.Services;
using System;

namespace LannoTix.AndroidSMS.Services.Receivers
{
  [BroadcastReceiver(Enabled = true, Exported = true)]
  [IntentFilter(new[] { Intent.ActionBootCompleted }, Categories = new[] { Intent.CategoryDefault })]
  public class BootBroadcastReceiver : BroadcastReceiver
  {
    private const string LogTagName = "BootBroadcastReceiver";

    public override async void OnReceive(Context context, Intent intent)
    {
      Log.Debug(LogTagName, "MRK SMS - BootBroadcastReceiver OnReceive ");
      MainActivity.RegisterServices();
      await RepoService.Initialize();

      // Only exceptions from the try block are caught here, and they are reported afterward
      // through MainActivity.SendException.
      Exception exception = null;
      try
      {
        if (intent.Action != null && intent.Action == Intent.ActionBootCompleted)
        {
          DebugHelper.DebugMessage("SMS Background Service Boot", "intent ok", false);
          var settings = GlobalSettings.Current;

          if (!settings.AutoConnect || string.IsNullOrEmpty(settings.LastUsername))
          {
            return;
          }

          // The alarm is scheduled before the database is opened, so it stays armed even if the
          // database or user settings step throws.
          SmsAlarmReceiver.LaunchSmsAlarm();

          await DbAccessor.Current.InitializeDb(settings.LastUsername);
          UserSettings.Initialize(settings.LastUsername);

          DebugHelper.DebugMessage("SMS Background Service Boot", "launching service", false);
          var backgroundService = new ServiceManagerImplementation();
          backgroundService.StartBackgroundService();
          DebugHelper.DebugMessage("SMS Background Service Boot", "service launched", false);
        }
      }
      catch (Exception ex)
      {
        exception = ex;
        DebugHelper.DebugMessage("SMS Background Service Boot", "Exception " + ex.GetType(), false);
      }
      if (exception != null)
      {
        await MainActivity.SendException(exception, "Android SMS Service");
      }
    }
  }
}
