/*
 * Runs the app's periodic background job: a WorkManager worker and an alarm both lead into
 * SyncService.BackgroundTask. That task registers services, initializes the repository, checks for
 * a newer version and synchronizes data. It then sends stored SMS traces and, when the time window
 * and settings allow, sends automatic SMS reminders, recording each phase in a sync trace saved
 * through GlobalSettings. Two semaphores let only one whole run and one SMS send proceed at a
 * time, so overlapping triggers wait instead of running twice. Failures are caught per phase, so a
 * failed sync still lets reminders go out, followed by a warning notification.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Work;
using Java.Util.Concurrent;
using JetBrains.Annotations;
using LannoTix.AndroidSMS.Activities;
using LannoTix.AndroidSMS.Helpers;
using Mobile.Core.Helpers;
using Plugin.LocalNotifications.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.Services;
using LannoTix.Models.Local;
using LannoTix.Models.Sync;
using Mobile.Core.Models.Api;
using System.Collections.Generic;
using System.Linq;
using LannoTix.ViewModels;
using LannoTix.Models.Api;
using Android.Net;
using Android.Provider;
using LannoTix.DataAccessLayer;
using LannoTix.Models.Db;
using LannoTix.Models;
using LannoTix.Models.Enums;
using LannoTix.Helpers;

namespace LannoTix.AndroidSMS.Services
{
  public class BackgroundWorker : Worker
  {
    public BackgroundWorker(IntPtr javaReference, JniHandleOwnership transfer)
      : base(javaReference, transfer) { }

    public BackgroundWorker([NotNull] Context context, [NotNull] WorkerParameters workerParams)
      : base(context, workerParams) { }

    /// <summary>
    /// WorkManager always gets success from this worker, whatever code RunBackgroundTask returns.
    /// </summary>
    public override Result DoWork()
    {
      SyncService.RunBackgroundTask("Worker");
      return Result.InvokeSuccess();
    }
  }

  public static class SyncService
  {
    /// <summary>
    /// Held for an entire BackgroundTask run; a second caller waits until the first run releases
    /// it.
    /// </summary>
    private static readonly SemaphoreSlim SyncSemaphoreSlim = new SemaphoreSlim(1);
    /// <summary>
    /// Held only around SendSms, independent of the run lock.
    /// </summary>
    private static readonly SemaphoreSlim SmsSemaphoreSlim = new SemaphoreSlim(1);

    /// <summary>
    /// Bounds of the automatic SMS window in local hours, both inclusive, since the tests are Hour
    /// &lt; 16 and Hour &gt; 20, so 20:59 still counts. SmsMinHour applies only to triggers other
    /// than EveningBefore, while SmsMaxHour applies to all.
    /// </summary>
    private const int SmsMinHour = 16;
    private const int SmsMaxHour = 20;

    /// <summary>
    /// Blocks the calling thread until the async task finishes and maps the outcome to a code: 0
    /// when BackgroundTask returned true, 2 when it returned false, 1 when an exception escaped.
    /// The argument only tags exception reports.
    /// </summary>
    public static int RunBackgroundTask(string currentVersionStr)
    {
      try
      {
        var succeeded = Task.Run(async () =>
        {
          var ctsToken = new CancellationTokenSource();
          var result = await BackgroundTask(ctsToken.Token);
          return result;
        }).GetAwaiter().GetResult();

        return succeeded ? 0 : 2;
      }
      catch (Exception exception)
      {
        DebugHelper.DebugMessage("Background Exception", $"{exception.GetType()}", false);
        MainActivity.SendException(exception, currentVersionStr).GetAwaiter();
        return 1;
      }
    }

    public static async Task<bool> BackgroundTask(CancellationToken ctsToken)
    {
      // Acquired before the try, so the finally block only releases a semaphore that was actually
      // taken.
      await SyncSemaphoreSlim.WaitAsync(ctsToken);

      try
      {
        var globalSettings = GlobalSettings.Current;
        var syncTrace = globalSettings.AddSyncTrace(SyncType.AppUsageTraceSync);
        syncTrace.StartTimer();

        MainActivity.RegisterServices();
        syncTrace.AddStep("Service registered");

        // With no initialized repository nothing else can run, so the trace is closed and saved as
        // an error and the run reports false.
        var initResult = await RepoService.Initialize();

        if (!initResult)
        {
          DebugHelper.DebugMessage("Settings initialization", "Error", false);
          syncTrace.SetMessage(MessageType.Error, "RepoService initialisation failed");
          syncTrace.StopTimer();
          GlobalSettings.Save();
          return false;
        }

        DebugHelper.DebugMessage("Background Service", "Step 3", false);

        var syncError = false;
        Exception exception = null;

        // The version check and the data sync share one handler. An exception here is recorded but
        // does not stop the SMS phase below.
        try
        {
          await VerifyVersion();
          syncTrace.AddStep("Version verified");
          await SyncData(ctsToken);
          syncTrace.AddStep("Data synchronized");
        }
        catch (Exception exception1)
        {
          syncTrace.SetExceptionInfo(exception1, "Data synchronization failed");
          exception = exception1;
          syncError = true;
          CrashesHelper.TrackError(exception1, new Dictionary<string, string> { { "Service", "SyncService" }, { "Info", "BackgroundTask SyncData" } });
        }

        if (exception != null)
        {
          await LogHelper.ReportErrorOrSave(exception);
        }

        syncTrace.StopTimer();
        // Saving before the second trace starts keeps the finished app-usage trace even if the SMS
        // phase later throws.
        GlobalSettings.Save();
        syncTrace = GlobalSettings.Current.AddSyncTrace(SyncType.SmsTracesSync);
        syncTrace.StartTimer();

        try
        {
          await SmsTraceService.SendAll();
          syncTrace.AddStep("Trace sent");
        }
        catch (Exception exception1)
        {
          syncTrace.SetExceptionInfo(exception1, "Trace sending failed");
          CrashesHelper.TrackError(exception1, new Dictionary<string, string> { { "Service", "SyncService" }, { "Info", "BackgroundTask Sync sms trace" } });
        }

        // Reminders are tried even when the sync failed or was skipped offline, because SyncData
        // returning false for no network does not set syncError.
        var sent = await SendSms(ctsToken, syncTrace);

        // This warning appears only when a sync exception is combined with reminders that were
        // actually sent.
        if (sent && syncError)
        {
          MobileUnity.Resolve<ILocalNotifications>().Show("Sms envoyés sans synchronisation",
          "L'application n'a pas pu se synchroniser avant l'envoi des SMS.", 0);
        }

        syncTrace.StopTimer();
        GlobalSettings.Save();
        DebugHelper.DebugMessage("Background Service", "On Task : End", false);
        return true;
      }
      catch (Exception exception)
      {
        // Any failure outside the per-phase handlers ends the run with false, and the trace is
        // then neither stopped nor saved.
        CrashesHelper.TrackError(exception, new Dictionary<string, string> { { "Service", "SyncService" }, { "Info", "Global BackgroundTask Sync sms trace" } });
        return false;
      }
      finally
      {
        SyncSemaphoreSlim.Release();
      }
    }

    /// <summary>
    /// Returns false only when CanSendSms refuses. Otherwise it records LastSmsBackground as now
    /// and returns true even if no reminder was due. A count notification shows only when the user
    /// enabled it and the count is not zero.
    /// </summary>
    private static async Task<bool> SendSms(CancellationToken ctsToken, SyncTrace syncTrace = null)
    {
      await SmsSemaphoreSlim.WaitAsync(ctsToken);

      try
      {
        if (!CanSendSms(syncTrace))
        {
          return false;
        }

        var appointments = await SmsService.AppointmentsToRemindFromService();
        var userSettings = UserSettings.Current;
        var trace = await SmsService.SendBulkSmsReminder(appointments, userSettings.SendOfficeReminder, false, userSettings.MobileSmsTrigger);

        var settings = GlobalSettings.Current;
        settings.LastSmsBackground = DateTime.Now;
        GlobalSettings.Save();
        if (trace == null)
        {
          DebugHelper.DebugMessage("Rappels SMS", "Erreur sur la trace", false);
        }

        // Example: an SmsSent of 1 gives the singular text, while 3 gives "3 rappels SMS envoyés".
        var message = trace?.SmsSent == 1 ? "Un rappel SMS envoyé." : $"{trace?.SmsSent} rappels SMS envoyés";
        syncTrace?.AddStep("Sms sent : " + message);

        if (!userSettings.ShowSmsReminderNotification || trace?.SmsSent == 0)
        {
          return true;
        }

        MobileUnity.Resolve<ILocalNotifications>().Show("Rappel SMS automatique", message, settings.GetNotificationId());
        return true;
      }
      finally
      {
        SmsSemaphoreSlim.Release();
      }
    }

    private static async Task VerifyVersion()
    {
      if (!IsConnected())
      {
        return;
      }

      if (!GlobalSettings.Current.ShouldNotifyNewVersion())
      {
        return;
      }

      var verionService = MobileUnity.Resolve<VersionService>();

      var versions = await verionService.LastVersions();

      if (versions == null || !versions.Any())
      {
        return;
      }

      // Picks the release with the highest VersionCode; for example, codes 41, 43 and 42 give 43.
      var lastVersion = versions.OrderByDescending(x => x.VersionCode).First();

      var notificationId = GlobalSettings.Current.GetNotificationId();
      MobileUnity.Resolve<ILocalNotifications>().Show("Nouvelle version disponible!",
        $"Version {lastVersion.VersionName}", notificationId);
    }

    /// <summary>
    /// Returns false without syncing when offline. Users with SendOfficeReminder set refresh only
    /// office data, and others refresh everything.
    /// </summary>
    private static async Task<bool> SyncData(CancellationToken ctsToken)
    {
      if (!IsConnected())
      {
        DebugHelper.DebugMessage("Syncing", "Not connected", false);
        return false;
      }

      DebugHelper.DebugMessage("Syncing", "", true);
      var synchronizationViewModel = new SynchronizationViewModel(true);

      var userSettings = UserSettings.Current;
      if (userSettings.SendOfficeReminder)
      {
        await synchronizationViewModel.RefreshOffice();
      }
      else
      {
        await synchronizationViewModel.RefreshAll();
      }

      return true;
    }

    /// <summary>
    /// Decides whether reminders may go out now: automatic reminders must be on, the hour must fall
    /// in the window for the chosen trigger, and airplane mode must be off. Example: at 14:30 an
    /// EveningBefore trigger passes (8 to 20) while other triggers are too soon (16 to 20); at
    /// 21:10 every trigger is too late.
    /// </summary>
    private static bool CanSendSms(SyncTrace syncTrace)
    {
      var settings = GlobalSettings.Current;
      var userSettings = UserSettings.Current;

      if (userSettings == null || !userSettings.IsAutoSmsReminderActivated)
      {
        syncTrace?.AddStep("IsAutoSmsReminderActivated not activated (" + (userSettings == null) + ")");
        return false;
      }

      var now = DateTime.Now;
      var tooSoon = now.Hour < SmsMinHour && userSettings.MobileSmsTrigger != MobileSmsTrigger.EveningBefore;
      var tooSoonForTomorrow = now.Hour < 8 && userSettings.MobileSmsTrigger == MobileSmsTrigger.EveningBefore;
      var tooLate = now.Hour > SmsMaxHour;

      if (tooSoon || tooSoonForTomorrow || tooLate)
      {
        syncTrace?.AddStep($"Not the time {tooSoon} {tooSoonForTomorrow} {tooLate}");

        // After the window closes with no run since midnight, the user is told once. Setting
        // LastSmsBackground to now makes later late checks on the same day skip this notification.
        if (tooLate && settings.LastSmsBackground.Date < now.Date)
        {
          //Trop tard et pas de messages envoyés aujourd'hui.
          MobileUnity.Resolve<ILocalNotifications>().Show("Rappels SMS automatique", "Le service SMS ne s'est pas enclenché à temps. Pas de SMS envoyé aujourd'hui.", settings.GetNotificationId());
          settings.LastSmsBackground = now;
          GlobalSettings.Save();
          DebugHelper.DebugMessage("Rappel SMS scheduler", $"Trop tard et pas de messages envoyés... Dernier envoi le {settings.LastSmsBackground:ddd d MMM à HH:mm}.", false);
        }
        else
        {
          DebugHelper.DebugMessage("Rappel SMS scheduler", $"Pas le moment. Il est {now:HH:mm}.", true);
        }

        return false;
      }
      else
      {
        DebugHelper.DebugMessage("Rappel SMS scheduler", $"C'est le moment. Il est {now:HH:mm}.", true);

        if (IsAirplaneModeOn())
        {
          syncTrace?.AddStep("Air plane on");
          MobileUnity.Resolve<ILocalNotifications>().Show("Rappels SMS automatique", "Désactivez le mode avion. Aucun SMS envoyé.", settings.GetNotificationId());
          return false;
        }

        return true;
      }
    }

    private static bool IsConnected()
    {
      // Counts as connected only when an active network exists and reports itself connected; any
      // network type qualifies.
      var cm = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
      var activeNetwork = cm.ActiveNetworkInfo;
      var isConnected = activeNetwork != null && activeNetwork.IsConnected;
      return isConnected;
    }

    private static bool IsAirplaneModeOn()
    { 
      if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBeanMr1)
      {
        // This is Less then 17 SDK
        var settingValue = Settings.System.GetInt(Application.Context.ContentResolver, Settings.Global.AirplaneModeOn);
        return (settingValue != 0);
      }

      // This is API 17 or higher
      var value = Settings.Global.GetInt(Application.Context.ContentResolver, Settings.Global.AirplaneModeOn);
      return (value != 0);
    }
  }
}
