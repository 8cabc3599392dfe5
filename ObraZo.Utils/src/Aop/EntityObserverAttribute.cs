using System;

namespace ObraZo.Utils.Aop
{
    /// <summary>
    /// Marks a member whose changes, and those of what it holds, the entity passes on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
    public class EntityObserverAttribute : Attribute
    {
    }
}
