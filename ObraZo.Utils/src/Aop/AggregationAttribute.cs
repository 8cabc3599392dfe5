using System;

namespace ObraZo.Utils.Aop
{
    /// <summary>
    /// Marks a reference to an object that the holder does not own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
    public class AggregationAttribute : Attribute
    {
    }
}
