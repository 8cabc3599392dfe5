using System;
using System.Linq;
using System.Reflection;

namespace ObraZo.Utils.Reflection
{
    public static class TypeUtils
    {
        private static readonly MethodInfo ObjectMemberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A shallow copy of the instance. The copy does not take over the subscribers of the
        /// instance's events.
        /// </summary>
        public static T MemberwiseClone<T>(this T instance)
        {
            var clone = ObjectMemberwiseClone.Invoke(instance, null);
            for (var type = clone.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                                          .Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType) && type.GetEvent(f.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null))
                {
                    field.SetValue(clone, null);
                }
            }
            return (T)clone;
        }

        /// <summary>
        /// An instance of the generic type made with the type argument, from a constructor that
        /// takes the arguments.
        /// </summary>
        public static object CreateGeneric(Type genericType, Type typeArgument, params object[] args)
        {
            return Activator.CreateInstance(genericType.MakeGenericType(typeArgument), args);
        }
    }
}
