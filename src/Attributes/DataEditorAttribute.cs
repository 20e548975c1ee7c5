using System;

namespace Belveza.Forms.Attributes
{
    /// <summary>
    /// Describes the editor of a property in a form built by InstallEditors.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DataEditorAttribute : Attribute
    {
        /// <summary>
        /// Tab page of the editor; empty or "*" is the root group.
        /// </summary>
        public string Chapter { get; set; }
        public EditorLabelLocation LabelLocation { get; set; }

        /// <summary>
        /// An EditorDataSource type, created with (DataSourceParameters, document type).
        /// </summary>
        public Type DataSource { get; set; }
        public object DataSourceParameters { get; set; }
        public string InfoText { get; set; }
        public string ExampleValue { get; set; }
        public bool Visible { get; set; } = true;
        public Type ReferenceType { get; set; }
        public string ReferenceIdPropertyName { get; set; }
        public bool EnableTextEdit { get; set; }
        public EditorType EditorType { get; set; }
        public bool AcceptsTab { get; set; }
        public string FontName { get; set; }
        public string NullText { get; set; }
        public bool ReadOnly { get; set; }
    }
}
