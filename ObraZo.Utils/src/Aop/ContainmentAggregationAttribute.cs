using System;

namespace ObraZo.Utils.Aop
{
    /// <summary>
    /// Marks a collection whose items are owned by the entity that holds it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ContainmentAggregationAttribute : Attribute
    {
    }
}
