using System;

namespace ObraZo.Utils.Aop
{
    /// <summary>
    /// Marks a handler that touches controls, and so must run on the user interface thread; its
    /// events reach it through a <see cref="Threading.DelayedEventHandler{TEventArgs}"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class InvokeRequiredAttribute : Attribute
    {
    }
}
