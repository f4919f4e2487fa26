/*
 * Runs the background task from an exact wake-up alarm and keeps rescheduling itself. Each alarm
 * schedules the next one first and then awaits SyncService.BackgroundTask, so a failing run does
 * not break the chain.
 */
using System;
using Android.App;
using Android.Content;
using LannoTix.AndroidSMS.Activities;
using LannoTix.AndroidSMS.Helpers;
using System.Threading;

namespace LannoTix.AndroidSMS.Services
{
  [BroadcastReceiver]
  public class SmsAlarmReceiver : BroadcastReceiver
  {
    /// <summary>
    /// Set once per process by LaunchSmsAlarm, so repeated calls do not reschedule. As a static
    /// value it lasts only for the process, so a new process arms the alarm again.
    /// </summary>
    public static bool IsLaunched { get; private set; }

    public override async void OnReceive(Context context, Intent intent)
    {
      try
      {
        ScheduleNextLaunch();

        var source = new CancellationTokenSource();
        await SyncService.BackgroundTask(source.Token);
      }
      catch (Exception exception)
      {
        DebugHelper.DebugMessage("Background Exception", $"{exception.GetType()}", false);
        MainActivity.SendException(exception, "SmsAlarmReceiver v1").GetAwaiter();
      }
    }

    public static void LaunchSmsAlarm()
    {
      if (IsLaunched)
      {
        return;
      }

      IsLaunched = true;

      ScheduleNextLaunch();
    }

    private static void ScheduleNextLaunch()
    {
      var myIntent = new Intent(Application.Context, typeof(SmsAlarmReceiver));
      // Request code 0 with UpdateCurrent makes every scheduling reuse one pending intent, so a
      // new alarm replaces the one before it.
      var pendingIntent = PendingIntent.GetBroadcast(Application.Context, 0, myIntent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

      var alarmManager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);
      var triggerTime = Android.OS.SystemClock.ElapsedRealtime() + GetTimespanToNextLaunch();
      AndroidNotificationService.SetAlarm(alarmManager, triggerTime, pendingIntent, AlarmType.ElapsedRealtimeWakeup);
    }

    /// <summary>
    /// Returns the milliseconds until the next 08:05 or 19:05. Example: at 18:59 the target is
    /// 19:05 today, which is 360000 ms; at 19:00 it is 08:05 tomorrow; at 06:30 it is 08:05 today.
    /// </summary>
    private static long GetTimespanToNextLaunch()
    {
      var now = DateTime.Now;

      var next = now.Date;
      var hour = now.Hour;
      if (hour >= 8 && hour < 19)
      {
        next = next.AddHours(19);
      }      
      else if (hour >= 19)
      {
        next = next.AddDays(1).AddHours(8);
      }
      else
      {
        next = next.AddHours(8);
      }

      //Fixed time
      next = next.AddMinutes(5);

      var timespanInMs = Convert.ToInt64((next - now).TotalMilliseconds);
      return timespanInMs;
    }
  }
}
