using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Belveza.Forms.ControlBuilder
{
    /// <summary>
    /// Ties the checked list of a reference list property to the property's list of ids.
    /// </summary>
    public class CheckedListBoxContext
    {
        public IList<string> ReferenceIdList { get; set; }
        public IList SourceObjects { get; set; }
        public string IdPropertyName { get; set; }

        /// <summary>
        /// The item's IdPropertyName value as string; defaultValue when the item, the property or
        /// its value is missing.
        /// </summary>
        public string GetIdVal(object item, string defaultValue)
        {
            if (item == null || string.IsNullOrEmpty(IdPropertyName))
                return defaultValue;

            var pi = item.GetType().GetProperty(IdPropertyName, BindingFlags.Public | BindingFlags.Instance);
            var val = pi != null ? pi.GetValue(item, null) : null;

            return val != null ? Convert.ToString(val, CultureInfo.InvariantCulture) : defaultValue;
        }

        public void AddReferenceId(string id)
        {
            if (!ReferenceIdList.Contains(id))
                ReferenceIdList.Add(id);
        }

        public void RemoveReferenceId(string id)
        {
            while (ReferenceIdList.Remove(id))
            {
            }
        }
    }
}
