using System.Collections.Generic;
using System.Collections.Specialized;

namespace Mobile.Core.Views
{
    /// <summary>
    /// An observable collection whose range changes raise one notification.
    /// </summary>
    public class ObservableRangeCollection<T> : MvvmHelpers.ObservableRangeCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// Makes the views reload the whole collection.
        /// </summary>
        public void UpdateCollection()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
