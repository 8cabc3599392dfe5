using System.Collections.Generic;

namespace ObraZo.Utils.Collections.Generic
{
    /// <summary>
    /// A list that tells of its changes and passes on the changes of its items.
    /// </summary>
    public interface IEventedList<T> : IList<T>, INotifyCollectionChange, INotifyPropertyChange
    {
        void AddRange(IEnumerable<T> enumerable);
    }
}
