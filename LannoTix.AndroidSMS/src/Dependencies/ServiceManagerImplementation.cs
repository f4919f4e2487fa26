using Android.App;
using AndroidX.Work;
using Java.Util.Concurrent;
using LannoTix.AndroidSMS.Services;
using LannoTix.Interfaces;

namespace LannoTix.AndroidSMS.Dependencies
{
  /// <summary>
  /// Queues the BackgroundWorker with WorkManager, every 15 minutes (its shortest period). Started again, the work
  /// already queued under the same name is kept.
  /// </summary>
  public class ServiceManagerImplementation : IServiceManager
  {
    private const string WorkName = "LannoTix.AndroidSMS.BackgroundWorker";

    public void StartBackgroundService()
    {
      var request = new PeriodicWorkRequest.Builder(typeof(BackgroundWorker), 15, TimeUnit.Minutes).Build();
      WorkManager.GetInstance(Application.Context).EnqueueUniquePeriodicWork(WorkName, ExistingPeriodicWorkPolicy.Keep, request);
    }
  }
}
