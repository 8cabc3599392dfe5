/*
 * A typed model parameter that carries descriptive metadata and a value of type T. It exposes that
 * value both as T through Value and as an object through GetValue and the Type property, so
 * parameters of different value types can be handled through one interface.
 */
using System;
using ObraZo.Utils;
using ObraZo.Utils.Data;
using ObraZo.Utils.Reflection;

namespace DalreNix.Plugins.XBeach.Api.Models
{
    public class XBeachModelParameter<T> : Unique<long>, IXBeachModelParameter, IUnique<long>, IDeepCloneable
    {
        /// <summary>
        /// Parameter name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Group
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Field description
        /// </summary>
        public string Description { get; set; }

        public string Units { get; set; }

        public bool IsFixed { get; set; }

        /// <summary>
        /// Return type
        /// </summary>
        public Type Type
        {
            get
            {
                // Reports the generic argument, not the runtime type of Value: a parameter
                // declared with T = object that holds a double still reports object.
                return typeof (T);
            }
        }

        /// <summary>
        /// Get parameter value
        /// </summary>
        /// <returns>Parameter value</returns>
        public object GetValue()
        {
            return Value;
        }
        
        public T Value{ get; set; }

        public object DeepClone()
        {
            return TypeUtils.MemberwiseClone(this);
        }
    }
}
