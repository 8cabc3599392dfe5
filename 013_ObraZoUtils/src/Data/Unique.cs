using System;
using System.ComponentModel;

namespace ObraZo.Utils.Data
{
    /// <summary>
    /// Base of the framework's entities: an identifier, and the PropertyChanged event that the
    /// setters of derived classes raise (woven in at build time).
    /// </summary>
    [Serializable]
    public abstract class Unique<T> : IUnique<T>, INotifyPropertyChanged
    {
        public virtual T Id { get; set; }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
