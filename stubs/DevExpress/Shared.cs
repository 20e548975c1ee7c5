// Stand-in for the DevExpress WinForms suite (not served by any registry here): the few types
// that the editors, grid and bars parts of this stand-in all use. Written from the library's
// callers; see README.md, "Stand-ins".
using System;
using System.ComponentModel;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }

    public enum FormatType { None, Numeric, DateTime, Custom }

    public enum Locations { Default, Top, Bottom, Left, Right }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = string.Empty;

        public string GetDisplayText(object value)
        {
            if (value == null || value == DBNull.Value) return string.Empty;
            if (FormatType != FormatType.None && !string.IsNullOrEmpty(FormatString) && value is IFormattable f)
                return f.ToString(FormatString, null);
            return value.ToString();
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings of an editor, shared by a standalone editor and a grid column's editor.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        string m_nullText = string.Empty;
        bool m_readOnly;

        /// <summary>Raised when a setting changes, so an editor using these settings can show them.</summary>
        internal event Action Changed;
        protected void OnPropertiesChanged() { Changed?.Invoke(); }

        public string NullText { get => m_nullText; set { m_nullText = value; OnPropertiesChanged(); } }
        public bool ReadOnly { get => m_readOnly; set { m_readOnly = value; OnPropertiesChanged(); } }
        public bool AutoHeight { get; set; } = true;
        public string AccessibleName { get; set; }
        public string AccessibleDescription { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
