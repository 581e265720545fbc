/*
 * Checks that AddRange keeps the items already present, appends the whole batch in order and
 * raises exactly one collection event, a Reset, instead of one Add event per item.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Controls.DataVisualization.Charting;
using Xunit;

namespace FlowHealth.Tests
{
    public class AddRangeObservableCollectionTests
    {
        // ChartSample's "Efficient collection": the chart hears of the whole series once
        [Fact]
        public void AddRangeAddsEveryItemWithOneResetNotification()
        {
            // The initializer's Add runs before the handler is attached, so only AddRange's events
            // end up in the list.
            var collection = new AddRangeObservableCollection<int> { 1 };
            var changes = new List<NotifyCollectionChangedAction>();
            collection.CollectionChanged += (sender, e) => changes.Add(e.Action);

            collection.AddRange(new[] { 2, 3, 4 });

            Assert.Equal(new[] { 1, 2, 3, 4 }, collection);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, changes);
        }
    }
}
