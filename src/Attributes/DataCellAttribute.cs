using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Belveza.Forms.Attributes
{
    /// <summary>
    /// Describes the grid column of a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DataCellAttribute : Attribute
    {
        public string Caption { get; set; }
        public int Width { get; set; }
        public int Rank { get; set; }
        public bool Visible { get; set; } = true;
        public Type ReferenceType { get; set; }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }

        /// <summary>
        /// Name and Property are filled in by GetAttributes.
        /// </summary>
        public string Name { get; private set; }
        public PropertyInfo Property { get; private set; }

        /// <summary>
        /// The attributes of t's public instance properties in Rank order (declaration order
        /// within a rank). With all, properties without the attribute get a default one.
        /// </summary>
        public static IEnumerable<DataCellAttribute> GetAttributes(Type t, bool all)
        {
            var result = new List<DataCellAttribute>();

            foreach (var pi in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attr = pi.GetCustomAttribute<DataCellAttribute>();

                if (attr == null)
                {
                    if (!all)
                        continue;

                    attr = new DataCellAttribute();
                }

                attr.Name = pi.Name;
                attr.Property = pi;
                result.Add(attr);
            }

            return result.OrderBy(i => i.Rank).ToList();
        }
    }
}
