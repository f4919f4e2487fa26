// Stand-in for Android.App (Mono.Android): activities, the application, services, notifications, alarms and
// pending intents, over the device kept by Android.Host.Phone.
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.Media;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnRestart()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>Asks the user; the answer comes back in OnRequestPermissionsResult.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) => Phone.RequestPermissions(this, permissions, requestCode);

        internal void Start(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            OnStart();
            OnResume();
        }

        /// <summary>Another app's screen covers the activity, then the user comes back to it.</summary>
        internal void Stop() => OnStop();

        internal void Restart()
        {
            OnRestart();
            OnStart();
            OnResume();
        }
    }

    public class Application : Context
    {
        /// <summary>The application's context, there from the app's start.</summary>
        public static Context Context { get; internal set; }
    }

    public class Service : Context
    {
    }

    public enum Result
    {
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
    }

    /// <summary>A manifest intent filter: the device delivers the broadcasts of these actions to the component.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    public enum NotificationImportance
    {
        Default = 3,
        High = 4
    }

    public enum NotificationPriority
    {
        Default = 0
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public int Number { get; private set; }
        public int SmallIcon { get; private set; }
        public int Priority { get; private set; }
        public bool AutoCancel { get; private set; }

        public override string ToString() => $"{Title}: {Text}" + (ChannelId == null ? "" : $" ({ChannelId})");

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetPriority(int priority) => Set(() => _notification.Priority = priority);
            public Builder SetAutoCancel(bool autoCancel) => Set(() => _notification.AutoCancel = autoCancel);
            public Builder SetContentTitle(string title) => Set(() => _notification.Title = title);
            public Builder SetContentText(string text) => Set(() => _notification.Text = text);
            public Builder SetNumber(int number) => Set(() => _notification.Number = number);
            public Builder SetSmallIcon(int icon) => Set(() => _notification.SmallIcon = icon);

            public Notification Build() => _notification;

            private Builder Set(Action set)
            {
                set();
                return this;
            }
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public bool Lights { get; private set; }
        public bool Vibration { get; private set; }
        public Android.Net.Uri Sound { get; private set; }

        public void EnableLights(bool lights) => Lights = lights;
        public void EnableVibration(bool vibration) => Vibration = vibration;

        /// <summary>
        /// The audio attributes are ignored and only the sound uri is kept, whereas Android stores
        /// both on the channel.
        /// </summary>
        public void SetSound(Android.Net.Uri sound, AudioAttributes audioAttributes) => Sound = sound;
    }

    /// <summary>The status bar: shown notifications are printed and kept until cancelled.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (Phone.Channels)
                return Phone.Channels.TryGetValue(channelId, out var channel) ? channel : null;
        }

        /// <summary>An existing channel keeps its settings, as Android keeps them once created.</summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (Phone.Channels)
                if (!Phone.Channels.ContainsKey(channel.Id))
                    Phone.Channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            // From Android 13 the app needs POST_NOTIFICATIONS, and from Android 8 a channel that exists.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu && !Phone.IsGranted("POST_NOTIFICATIONS"))
            {
                Phone.Log.WriteLine($"W/NotificationService: {Phone.PackageName} may not post notifications: {notification}");
                return;
            }
            if (GetNotificationChannel(notification.ChannelId ?? "") == null)
            {
                Phone.Log.WriteLine($"E/NotificationService: No Channel found for {notification}");
                return;
            }
            lock (Phone.Notifications)
                Phone.Notifications[id] = notification;
            Phone.Out.WriteLine($"[notification {id}] {notification}");
        }

        public void Cancel(int id)
        {
            lock (Phone.Notifications)
                Phone.Notifications.Remove(id);
        }
    }

    public enum AlarmType
    {
        ElapsedRealtimeWakeup = 2
    }

    /// <summary>Alarms on the ElapsedRealtime clock; setting one with the same pending intent replaces it.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        /// <summary>
        /// The alarm type is ignored, and all three methods set the same alarm, whereas on Android
        /// Set is inexact and may be delayed, and only SetExactAndAllowWhileIdle may fire while the
        /// device idles.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Phone.SetAlarm(triggerAtMillis, operation);

        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) => Phone.SetAlarm(triggerAtMillis, operation);

        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Phone.SetAlarm(triggerAtMillis, operation);
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728,
        Immutable = 67108864
    }

    /// <summary>A broadcast the device sends later for the app. The same request code and intent give the same one.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private static readonly System.Collections.Generic.List<PendingIntent> Issued = new System.Collections.Generic.List<PendingIntent>();
        private int _requestCode;

        internal Intent Intent { get; private set; }

        /// <summary>
        /// The context is ignored and no mutability flag is checked, whereas Android throws
        /// IllegalArgumentException for an app targeting Android 12 or later that gives neither
        /// Immutable nor Mutable.
        /// </summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (Issued)
            {
                var pending = Issued.FirstOrDefault(p => p._requestCode == requestCode && p.Intent.FilterEquals(intent));
                if (pending == null)
                {
                    pending = new PendingIntent { _requestCode = requestCode, Intent = intent };
                    Issued.Add(pending);
                }
                else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                {
                    pending.Intent = intent;
                }
                return pending;
            }
        }

        internal Task Fire(Result resultCode) => Phone.Broadcast(Intent, resultCode);
    }
}
