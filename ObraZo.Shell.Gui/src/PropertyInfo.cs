using System;

namespace ObraZo.Shell.Gui
{
    /// <summary>
    /// Tells the host which property sheet shows objects of a type.
    /// </summary>
    public abstract class PropertyInfo
    {
        public abstract Type ObjectType { get; }

        /// <summary>
        /// A new property sheet showing the object.
        /// </summary>
        public abstract object CreateObjectProperties(object item);
    }

    public class PropertyInfo<TObject, TProperty> : PropertyInfo where TProperty : IObjectProperties, new()
    {
        public override Type ObjectType
        {
            get { return typeof(TObject); }
        }

        public override object CreateObjectProperties(object item)
        {
            return new TProperty { Data = item };
        }
    }
}
