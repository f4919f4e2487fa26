/*
 * Maps notification types to titles through Dictionaries.NotificationTypeToTitle, with a fixed
 * French label as DefaultValue.
 */
using LannoTix.Helpers;
using LannoTix.Models.Db;
using Mobile.Forms.Core.Converters;

namespace LannoTix.Converters
{
  public class NotificationTitleConverter : DictionaryConverters<NotificationType>
  {
    public NotificationTitleConverter()
    {
      DisplayValues = Dictionaries.NotificationTypeToTitle;
      DefaultValue = "Notification inconnue";
    }
  }
}
