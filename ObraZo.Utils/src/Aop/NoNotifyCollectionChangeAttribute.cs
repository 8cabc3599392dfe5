using System;

namespace ObraZo.Utils.Aop
{
    /// <summary>
    /// Marks a member of an entity whose collection changes are not of interest to listeners.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
    public class NoNotifyCollectionChangeAttribute : Attribute
    {
    }
}
