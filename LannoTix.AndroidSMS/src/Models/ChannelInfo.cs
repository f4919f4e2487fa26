using Android.App;

namespace LannoTix.AndroidSMS.Models
{
  /// <summary>
  /// A notification channel the app creates at start. ResourceId is the channel's drawable.
  /// </summary>
  public class ChannelInfo
  {
    public ChannelInfo(string name, string id, NotificationImportance importance, int resourceId)
    {
      Name = name;
      Id = id;
      Importance = importance;
      ResourceId = resourceId;
    }

    public string Name { get; }
    public string Id { get; }
    public NotificationImportance Importance { get; }
    public int ResourceId { get; }
  }
}
