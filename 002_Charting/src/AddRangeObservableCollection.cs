using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// An observable collection that adds a range of items with one notification, so that a chart
    /// bound to it updates once rather than once per item.
    /// </summary>
    public class AddRangeObservableCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            // Throws if a CollectionChanged handler changes the collection during a notification.
            CheckReentrancy();
            // Adding through Items bypasses the per-item notifications.
            foreach (T item in items)
                Items.Add(item);

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // Reset is used because WPF collection views do not accept multi-item Add
            // notifications.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
