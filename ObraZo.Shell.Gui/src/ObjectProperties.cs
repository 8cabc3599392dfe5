namespace ObraZo.Shell.Gui
{
    public interface IObjectProperties
    {
        object Data { get; set; }
    }

    /// <summary>
    /// A property sheet of an object: its public properties are what the property grid shows.
    /// </summary>
    public class ObjectProperties<T> : IObjectProperties
    {
        protected T data;

        [System.ComponentModel.Browsable(false)]
        public virtual object Data
        {
            get { return data; }
            set { data = (T)value; }
        }
    }
}
