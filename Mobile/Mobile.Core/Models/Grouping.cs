using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mobile.Core.Models
{
    /// <summary>
    /// A group of a grouped list, under its Key.
    /// </summary>
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public Grouping(K key, IEnumerable<T> items) : base(items)
        {
            Key = key;
        }

        public K Key { get; set; }
    }
}
