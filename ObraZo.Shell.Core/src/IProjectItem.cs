using System.ComponentModel;
using ObraZo.Utils;
using ObraZo.Utils.Collections;

namespace ObraZo.Shell.Core
{
    /// <summary>
    /// An item of a project: a folder, a model or a data item.
    /// </summary>
    public interface IProjectItem : INameable, IDeepCloneable, INotifyCollectionChange, INotifyPropertyChanged
    {
    }
}
