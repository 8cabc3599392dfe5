namespace ObraZo.Shell.Core.Workflow.DataItems
{
    /// <summary>
    /// What holds data items, and decides what may be done to them.
    /// </summary>
    public interface IDataItemOwner
    {
        bool ReadOnly { get; set; }

        bool CanCopy(IDataItem item);

        bool CanRemove(IDataItem item);

        bool CanRename(IDataItem item);
    }
}
