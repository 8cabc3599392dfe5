using System;

namespace ObraZo.Utils.Aop
{
    /// <summary>
    /// Marks a member of an entity whose changes are not of interest to listeners.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class NoNotifyPropertyChangeAttribute : Attribute
    {
    }
}
