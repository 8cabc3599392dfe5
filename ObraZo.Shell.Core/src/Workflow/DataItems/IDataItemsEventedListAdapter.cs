using System;
using System.Collections;
using ObraZo.Utils.Collections.Generic;

namespace ObraZo.Shell.Core.Workflow.DataItems
{
    /// <summary>
    /// A list of the values of a list of data items.
    /// </summary>
    public interface IDataItemsEventedListAdapter : IList, IDisposable
    {
        IEventedList<IDataItem> DataItems { get; set; }

        Type ItemType { get; }
    }
}
