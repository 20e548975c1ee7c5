using System;

namespace Belveza.Forms.Attributes
{
    /// <summary>
    /// Grid view settings of a class shown in a grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataViewAttribute : Attribute
    {
        public bool ColumnAutoSize { get; set; }
        public bool Editable { get; set; }
        public bool Multiselect { get; set; }
        public string Caption { get; set; }
        public bool ShowGroupPanel { get; set; }

        /// <summary>
        /// Field names of the columns the view is grouped by, outermost first.
        /// </summary>
        public string[] GroupBy { get; set; }
    }
}
