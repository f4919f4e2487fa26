using Android.Util;
using LannoTix.Models.Local;
using Mobile.Core.Helpers;
using Plugin.LocalNotifications.Abstractions;

namespace LannoTix.AndroidSMS.Helpers
{
  public static class DebugHelper
  {
    private const string LogTagName = "LannoTix SMS";

    /// <summary>
    /// Writes the message to the log. With notify, a developer (developer mode on) also gets it as a notification,
    /// to follow the background runs on the phone.
    /// </summary>
    public static void DebugMessage(string title, string message, bool notify)
    {
      Log.Debug(LogTagName, $"{title}: {message}");

      if (notify && UserSettings.Current?.IsDevelopper == true)
      {
        MobileUnity.Resolve<ILocalNotifications>().Show(title, message, GlobalSettings.Current.GetNotificationId());
      }
    }
  }
}
