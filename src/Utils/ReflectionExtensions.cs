using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Belveza.Utils
{
    public static class ReflectionExtensions
    {
        /// <summary>
        /// T of a generic list type (List&lt;T&gt;, BindingList&lt;T&gt;, IList&lt;T&gt;, ...); with inherit
        /// also of a type that is a list only through its base types or interfaces. Null otherwise.
        /// </summary>
        public static Type GetGenericListItemType(this Type t, bool inherit)
        {
            if (t == null)
                return null;

            if (t.IsGenericType)
            {
                var args = t.GetGenericArguments();

                if (args.Length == 1 && typeof(IList<>).MakeGenericType(args[0]).IsAssignableFrom(t))
                    return args[0];
            }

            if (inherit)
            {
                foreach (var it in t.GetInterfaces())
                {
                    if (it.IsGenericType && it.GetGenericTypeDefinition() == typeof(IList<>))
                        return it.GetGenericArguments()[0];
                }
            }

            return null;
        }

        public static bool IsGenericList(this Type t, bool inherit)
        {
            return t.GetGenericListItemType(inherit) != null;
        }

        /// <summary>
        /// Each T attribute of t and of its base types, paired with the type that declares it;
        /// t's own attributes first.
        /// </summary>
        public static List<KeyValuePair<Attribute, Type>> GetCustomAttributesWithTypes<T>(this Type t) where T : Attribute
        {
            var result = new List<KeyValuePair<Attribute, Type>>();

            for (var current = t; current != null; current = current.BaseType)
            {
                foreach (Attribute attr in current.GetCustomAttributes(typeof(T), false))
                    result.Add(new KeyValuePair<Attribute, Type>(attr, current));
            }

            return result;
        }

        public static bool IsBrowsable(this PropertyInfo pi)
        {
            var attr = pi.GetCustomAttribute<BrowsableAttribute>();
            return attr == null || attr.Browsable;
        }

        /// <summary>
        /// The value of the property's DefaultValueAttribute, else null.
        /// </summary>
        public static object GetDefaultValue(this PropertyInfo pi)
        {
            return pi.GetCustomAttribute<DefaultValueAttribute>()?.Value;
        }
    }
}
