using System;

namespace ObraZo.Utils.Aop
{
    /// <summary>
    /// Marks a contained collection that raises its events when items are added or removed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ContainmentFireEventOnAddRemoveAttribute : Attribute
    {
    }
}
