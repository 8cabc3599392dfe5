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
            ForwardPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged for a change of this object or of an object that it holds.
        /// </summary>
        protected void ForwardPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
