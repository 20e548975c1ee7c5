using System.Reflection;
using DevExpress.XtraEditors;

namespace Belveza.Forms.ControlBuilder
{
    /// <summary>
    /// An editor built by InstallEditors and the property of DataSource it edits.
    /// </summary>
    public class EditorMapping
    {
        public object DataSource { get; set; }
        public BaseEdit Editor { get; set; }
        public PropertyInfo Property { get; set; }
        public string ChapterName { get; set; }
    }
}
