using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Utils.Collections.Generic;

namespace ObraZo.Shell.Core.Workflow
{
    /// <summary>
    /// An activity whose input and output are data items of the project.
    /// </summary>
    public interface IModel : IActivity, IProjectItem, IDataItemOwner
    {
        IEventedList<IDataItem> DataItems { get; }

        /// <summary>
        /// While set, input changes leave the output in place.
        /// </summary>
        bool SuspendClearOutputOnInputChange { get; set; }

        object Owner { get; set; }
    }
}
