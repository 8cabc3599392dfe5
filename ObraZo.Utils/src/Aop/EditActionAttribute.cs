using System;

namespace ObraZo.Utils.Aop
{
    /// <summary>
    /// Marks a method whose changes form one edit, undone as a whole.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
    public class EditActionAttribute : Attribute
    {
    }
}
