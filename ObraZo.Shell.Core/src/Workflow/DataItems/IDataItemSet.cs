/*
 * A data item that itself holds other data items and rules over them.
 */
namespace ObraZo.Shell.Core.Workflow.DataItems
{
    public interface IDataItemSet : IDataItem, IDataItemOwner
    {
    }
}
