/*
 * Holds one model parameter: descriptive text, a fixed flag and a value of type T. Type reports T,
 * GetValue returns the value as object, and DeepClone delegates to TypeUtils.MemberwiseClone.
 */
using System;
using ObraZo.Utils.Data;
using ObraZo.Utils.Reflection;

namespace DalreNix.Plugins.XBeach.Common.Models
{
    public class XBeachModelParameter<T> : Unique<long>, IXBeachModelParameter
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public string Units { get; set; }

        public bool IsFixed { get; set; }

        public Type Type
        {
            get { return typeof(T); }
        }
        
        public T Value { get; set; }
        
        public object GetValue()
        {
            return Value;
        }
        
        public object DeepClone()
        {
            return TypeUtils.MemberwiseClone(this);
        }
    }
}
