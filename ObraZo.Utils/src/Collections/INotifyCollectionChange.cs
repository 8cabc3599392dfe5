namespace ObraZo.Utils.Collections
{
    /// <summary>
    /// Raises events before and after its collection changes, also for the collections of its
    /// items unless SkipChildItemEventBubbling is set.
    /// </summary>
    public interface INotifyCollectionChange
    {
        event NotifyCollectionChangingEventHandler CollectionChanging;

        event NotifyCollectionChangedEventHandler CollectionChanged;

        bool SkipChildItemEventBubbling { get; set; }
    }
}
