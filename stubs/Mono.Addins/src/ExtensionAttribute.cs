// Stand-in for Mono.Addins (not served by any package registry): the plugins mark themselves as
// extensions of the host with this attribute; the host stand-in finds them by it.
using System;

namespace Mono.Addins
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ExtensionAttribute : Attribute
    {
        public ExtensionAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }
}
