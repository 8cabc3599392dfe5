namespace ObraZo.Units.Generics
{
    /// <summary>
    /// A parameter whose value is of type T.
    /// </summary>
    public class Parameter<T> : Parameter
    {
        public Parameter() : this(null)
        {
        }

        public Parameter(string name)
        {
            Name = name;
            ValueType = typeof(T);
            base.Value = default(T);
        }

        public new T Value
        {
            get { return (T)base.Value; }
            set { base.Value = value; }
        }
    }
}
