/*
 * Describes updatable list state: an items-updated event, loading and no-more-data flags, counts
 * and a trigger.
 */
using static LannoTix.Models.EventHandlers;

namespace LannoTix.Interfaces
{
  public interface IUpdatableList
  {
    event ItemsUpdatedHandler ItemsUpdated;
    bool IsLoading { get;  }
    int Count { get; }
    object Trigger { get; }
    int TriggerCount { get; }
    bool NoMoreData { get; }
  }
}
