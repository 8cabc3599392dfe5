/*
 * Joins the before- and after-change property events with a HasParent flag.
 */
using System.ComponentModel;

namespace ObraZo.Utils.Collections
{
    public interface INotifyPropertyChange : INotifyPropertyChanged, INotifyPropertyChanging
    {
        bool HasParent { get; set; }
    }
}
