using System.Collections;

namespace ObraZo.Shell.Core.Workflow.DataItems
{
    public partial class DataItemSet
    {
        public DataItemSet(string name) : this(name, typeof(object))
        {
        }

        /// <summary>
        /// A set of the given items; values that are not data items are put in new data items.
        /// Items that are not removeable make the set read-only.
        /// </summary>
        public DataItemSet(IEnumerable initialItems, string name, DataItemRole role, bool itemsAreRemoveable, string tag, System.Type itemType)
            : this(name, tag, itemType)
        {
            Role = role;
            foreach (var item in initialItems)
            {
                DataItems.Add(item as IDataItem ?? new DataItem(item));
            }
            ReadOnly = !itemsAreRemoveable;
        }
    }
}
