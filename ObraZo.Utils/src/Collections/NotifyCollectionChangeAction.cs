/*
 * The kinds of collection change that the change events report.
 */
namespace ObraZo.Utils.Collections
{
    public enum NotifyCollectionChangeAction
    {
        Add,
        Remove,
        Replace
    }
}
