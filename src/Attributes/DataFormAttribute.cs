using System;
using System.Collections.Generic;
using System.Reflection;

namespace Belveza.Forms.Attributes
{
    /// <summary>
    /// Form level settings of a class edited by InstallEditors.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataFormAttribute : Attribute
    {
        public EditorLabelLocation LabelLocation { get; set; }

        public static DataFormAttribute GetAttribute(Type t)
        {
            return t.GetCustomAttribute<DataFormAttribute>();
        }

        /// <summary>
        /// "*" (the root group) first, then each chapter named by a property's DataEditorAttribute
        /// in declaration order, once (ignoring case, as InstallEditors matches chapters).
        /// </summary>
        public static IEnumerable<string> GetChapterNames(Type t)
        {
            var result = new List<string>() { "*" };
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "*" };

            foreach (var pi in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attr = pi.GetCustomAttribute<DataEditorAttribute>();

                if (attr != null && !string.IsNullOrEmpty(attr.Chapter) && seen.Add(attr.Chapter))
                    result.Add(attr.Chapter);
            }

            return result;
        }
    }
}
