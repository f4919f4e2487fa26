/*
 * Holds a bindable list for loading items in batches. SetList replaces the items, AddRange appends
 * to them, and both raise ItemsUpdated. Trigger gives the item TriggerCount positions from the
 * end, or null when there are too few items. IsLoading and NoMoreData only store the loading state
 * that callers set.
 */
using System.Collections.Generic;
using static LannoTix.Models.EventHandlers;
using LannoTix.Interfaces;
using LannoTix.ViewModels;
using Mobile.Core.Views;

namespace LannoTix.Models.Ui
{
    public class UpdatableList<T> : ViewModelBase, IUpdatableList
    {
        #region Private 

        private bool _isLoading;
        private bool _noMoreData;
        private ObservableRangeCollection<T> _items;

        #endregion

        #region Public Events

        public event ItemsUpdatedHandler ItemsUpdated;

        #endregion
        #region Public

        public void SetList(IEnumerable<T> items)
        {
            Items = new ObservableRangeCollection<T>(items);
            ItemsUpdated?.Invoke();
        }

        public void AddRange(IEnumerable<T> items)
        {
            // Needs Items set first, through SetList or the setter. Count and Trigger are raised
            // here by hand because the collection instance stays the same.
            Items.AddRange(items);
            RaisePropertyChanged(nameof(Count));
            RaisePropertyChanged(nameof(Trigger));
            ItemsUpdated?.Invoke();
        }

        #endregion

        #region ctors

        public UpdatableList(int triggerCount)
        {
            TriggerCount = triggerCount;
        }

        #endregion

        #region Properties

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value)
                    return;

                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        public bool NoMoreData
        {
            get => _noMoreData;
            set
            {
                if (_noMoreData == value)
                    return;

                _noMoreData = value;
                RaisePropertyChanged(nameof(NoMoreData));
            }
        }

        public ObservableRangeCollection<T> Items
        {
            get => _items;
            set
            {
                // Count and Trigger are raised even when the same collection is reassigned, so
                // listeners refresh anyway.
                if (!Equals(value, _items))
                {
                    _items = value; 
                    RaisePropertyChanged(nameof(Items));
                }
                RaisePropertyChanged(nameof(Count));
                RaisePropertyChanged(nameof(Trigger));
            }
        }

        /// <summary>
        /// Zero while Items is null, which is the case until the first SetList or assignment.
        /// </summary>
        public int Count => Items?.Count ?? 0;

        public int TriggerCount { get; }

        /// <summary>
        /// With TriggerCount 5 and 20 items, Trigger is Items[15], the fifth item from the end;
        /// with 4 items it is null. A TriggerCount of 0 would index one past the end.
        /// </summary>
        public object Trigger => Items != null && Items.Count >= TriggerCount
            ? (object) Items[Items.Count - TriggerCount]
            : null;

        #endregion
    }
}
