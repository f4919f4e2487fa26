// Stand-in for AndroidX (WorkManager, AppCompat) and Firebase messaging: queued work and push events come from
// the device (Android.Host.Phone), on the host's command.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Host;
using Android.Runtime;
using Java.Util.Concurrent;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.Work
{
    public class WorkerParameters : Java.Lang.Object
    {
    }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context appContext, WorkerParameters workerParams)
        {
            ApplicationContext = appContext;
        }

        /// <summary>
        /// This constructor leaves ApplicationContext null, whereas the bound AndroidX class reads
        /// the context from the Java worker it wraps.
        /// </summary>
        protected ListenableWorker(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public Context ApplicationContext { get; }

        public class Result : Java.Lang.Object
        {
            private readonly string _outcome;

            private Result(string outcome)
            {
                _outcome = outcome;
            }

            public static Result InvokeSuccess() => new Result("Success");

            public override string ToString() => _outcome;
        }
    }

    /// <summary>Work run synchronously on a background thread.</summary>
    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams)
        {
        }

        protected Worker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract Result DoWork();
    }

    public abstract class WorkRequest : Java.Lang.Object
    {
    }

    public class PeriodicWorkRequest : WorkRequest
    {
        internal Type Worker;
        internal long Interval;
        internal TimeUnit Unit;

        public class Builder : Java.Lang.Object
        {
            private readonly PeriodicWorkRequest _request;

            public Builder(Type workerClass, long repeatInterval, TimeUnit repeatIntervalTimeUnit)
            {
                _request = new PeriodicWorkRequest { Worker = workerClass, Interval = repeatInterval, Unit = repeatIntervalTimeUnit };
            }

            /// <summary>
            /// Every call returns the same request object, whereas AndroidX builds a new request
            /// with a fresh id on each call.
            /// </summary>
            public PeriodicWorkRequest Build() => _request;
        }
    }

    public enum ExistingPeriodicWorkPolicy
    {
        Keep
    }

    public class WorkManager : Java.Lang.Object
    {
        private static readonly WorkManager Instance = new WorkManager();

        private WorkManager()
        {
        }

        public static WorkManager GetInstance(Context context) => Instance;

        /// <summary>Queues the work under a name; with Keep, work already queued under that name stays as it is.</summary>
        public void EnqueueUniquePeriodicWork(string uniqueWorkName, ExistingPeriodicWorkPolicy existingPeriodicWorkPolicy, PeriodicWorkRequest periodicWork) =>
            Phone.Enqueue(uniqueWorkName, existingPeriodicWorkPolicy, periodicWork);
    }
}

namespace Firebase.Messaging
{
    /// <summary>Receives the push events the device gets from Firebase (Android.Host.Phone.NewToken, PushMessage).</summary>
    public class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        internal RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }
    }
}

namespace Firebase.Iid
{
    /// <summary>MainActivity imports this namespace; nothing of it is called.</summary>
    internal static class NamespaceMarker
    {
    }
}
