// Stand-in for ValidationAspects (not served by any package registry): the code marks arguments
// that must not be null with this attribute; like the library without its weaver, it checks nothing.
using System;

namespace ValidationAspects
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public class NotNullAttribute : Attribute
    {
    }
}
