/*
 * Checks that DataItemsEventedListAdapter shows an evented list of data items as a list of their
 * values. Adds, sets and removes go through to the data items, and CollectionChanged is raised for
 * changes made on either side.
 */
using System;
using System.Collections.Generic;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Collections.Generic;
using Xunit;

namespace ObraZo.Shell.Core.Tests
{
    public class DataItemsEventedListAdapterTest
    {
        [Fact]
        public void ShowsTheValuesOfTheDataItemsAndPassesChangesBothWays()
        {
            var dataItems = new EventedList<IDataItem> { new DataItem("a"), new DataItem("b") };
            var values = new DataItemsEventedListAdapter<string>(dataItems);
            var events = new List<string>();
            // Each event is logged as action, item and index, for example "Add c at 2".
            values.CollectionChanged += (s, e) => events.Add(e.Action + " " + e.Item + " at " + e.Index);

            Assert.Equal(new[] { "a", "b" }, values);

            values.Add("c");
            Assert.Equal("c", dataItems[2].Value);

            var first = dataItems[0];
            dataItems[0].Value = "z";
            values[1] = "y";
            Assert.Equal(new[] { "z", "y", "c" }, values);
            // Changing a value keeps the DataItem object in place, so the Replace events come from
            // values changing, not from items being swapped.
            Assert.Same(first, dataItems[0]);
            Assert.Equal(1, values.IndexOf("y"));

            Assert.True(values.Remove("c"));
            // Removing a value that is not present returns false and raises no event.
            Assert.False(values.Remove("absent"));
            Assert.Equal(2, dataItems.Count);

            Assert.Equal(new[]
                {
                    "Add c at 2",
                    "Replace z at 0",
                    "Replace y at 1",
                    "Remove c at 2"
                }, events);
        }

        [Fact]
        public void RefusesAListThatDoesNotTellOfItsItemsChanges()
        {
            Assert.Throws<ArgumentException>(() => new DataItemsEventedListAdapter<string>(null));
        }
    }
}
