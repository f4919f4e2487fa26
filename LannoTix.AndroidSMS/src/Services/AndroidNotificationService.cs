/*
 * Implements local notifications on Android and holds static helpers that other services share.
 * Show posts a notification at once, first getting or creating the default channel on Android 8
 * and later, and Cancel removes one by id. The timed Show overload throws NotSupportedException.
 * SetAlarm picks the most exact alarm call the running Android version offers. The public channel
 * helper lets callers register a channel from a ChannelInfo, with an optional custom sound, before
 * notifications use it.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using LannoTix.AndroidSMS.Models;
using Mobile.Core.Helpers;
using Plugin.LocalNotifications.Abstractions;
using System;

namespace LannoTix.AndroidSMS.Services
{
  public class AndroidNotificationService : ILocalNotifications
  {
    private const string ChannelId = "mrk_sms_default";

    public void Show(string title, string description, int id)
    {
      var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);

      Notification.Builder builder;
      // Android 8 requires a channel for every notification, while older versions take a
      // per-notification priority instead.
      if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
      {
        var channel = GetOrCreateChannel(notificationManager, ChannelId, "MonRdvKiné SMS");
        builder = new Notification.Builder(Application.Context, channel.Id);
      }
      else
      {
        builder = new Notification.Builder(Application.Context);
        builder.SetPriority((int)NotificationPriority.Default);
      }
      builder
        .SetAutoCancel(false)
        .SetContentTitle(title)
        .SetNumber(id)
        .SetSmallIcon(Resource.Drawable.notifications_icon)
        .SetContentText(description);

      // Posting again with the same id replaces the earlier notification rather than adding a new
      // one.
      notificationManager.Notify(id, builder.Build());
    }

    public static void SetAlarm(AlarmManager alarmManager, long triggerTime, PendingIntent pendingIntent, AlarmType alarmType)
    {
      // SetExactAndAllowWhileIdle does not exist below Android 6. From Kitkat, plain Set may be
      // delayed and batched, so SetExact is used, while older versions deliver Set at the given
      // time.
      if (Build.VERSION.SdkInt < BuildVersionCodes.M)
      {
        if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
        {
          alarmManager.SetExact(alarmType, triggerTime, pendingIntent);
        }
        else
        {
          alarmManager.Set(alarmType, triggerTime, pendingIntent);
        }
      }
      else
      {
        // Lets the alarm fire while the device is in Doze.
        alarmManager.SetExactAndAllowWhileIdle(alarmType, triggerTime, pendingIntent);
      }
    }

    public static void GetOrCreateChannel(ChannelInfo channelInfo)
    {
      if (Build.VERSION.SdkInt < BuildVersionCodes.O)
      {
        return;
      }

      var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
      var channel = notificationManager.GetNotificationChannel(channelInfo.Id) 
        ?? CreateChannel(notificationManager, channelInfo.Name, channelInfo.Id, channelInfo.Importance, channelInfo.ResourceId);
    }

    private static NotificationChannel GetOrCreateChannel(NotificationManager notificationManager, string channelId, string channelName, 
      [GeneratedEnum] NotificationImportance importance = NotificationImportance.Default)
    {
      // An existing channel is returned unchanged, so a different importance passed later has no
      // effect on it.
      var channel = notificationManager.GetNotificationChannel(channelId)
        ?? CreateChannel(notificationManager, channelName, channelId, importance);

      return channel;
    }

    private static NotificationChannel CreateChannel(NotificationManager notificationManager, string channelName, string channelId,  
      [GeneratedEnum] NotificationImportance importance, int soundResourceId = 0)
    {
      var channel = new NotificationChannel(channelId, channelName, importance);
      channel.EnableLights(true);
      channel.EnableVibration(true);

      // A zero resource id, the default, leaves the channel with the system sound. Otherwise the
      // raw resource is addressed by an android.resource URI built from the package name and the
      // numeric id.
      if (soundResourceId > 0)
      {
        var soundUri = Android.Net.Uri.Parse("android.resource://" + Application.Context.PackageName + "/" + soundResourceId);

        var audioAttributes = new AudioAttributes.Builder()
          .SetContentType(AudioContentType.Sonification)
          .SetUsage(AudioUsageKind.Notification)
          .Build();

        channel.SetSound(soundUri, audioAttributes);
      }

      notificationManager.CreateNotificationChannel(channel);
      return channel;
    }

    public void Show(string title, string body, int id, DateTime notifyTime) => throw new NotSupportedException();

    public void Cancel(int id)
    {
      var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
      notificationManager.Cancel(id);
    }
  }
}
