/*
 * Free-slot notification settings: queue, alert and office switches, plus queue and alert delays.
 */
namespace LannoTix.Interfaces
{
  public enum NotificationDelay
  {
    NoDelay = 0,
    Hour1 = 1,
    Hour2 = 2,
    /// <summary>
    /// These values are ordinals, not hours: Hour4 is 3 and Day1 is 5.
    /// </summary>
    Hour4 = 3,
    Hour8 = 4,
    Day1 = 5
  }

  public interface INotifyFreeSlot
  {
    bool NotifyQueue { get; }
    bool NotifyAlert { get; }
    NotificationDelay QueueDelay { get; }
    NotificationDelay AlertDelay { get; }
    bool NotifyOffice { get; }
  }
}
