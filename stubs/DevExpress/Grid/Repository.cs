// Stand-in for the DevExpress grid column editors RepositoryItemLookUpEdit, RepositoryItemTimeEdit
// and LookUpColumnInfo (see README.md, Stand-ins). A grid column with a lookup editor edits its
// value in a drop-down list of the lookup's DataSource.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>A column of a lookup editor's drop-down list.</summary>
    public class LookUpColumnInfo
    {
        public LookUpColumnInfo(string fieldName, string caption) { FieldName = fieldName; Caption = caption; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
    }

    public class LookUpColumnInfoCollection : Collection<LookUpColumnInfo>
    {
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
    {
        public object DataSource { get; set; }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();
        public PopupFilterMode PopupFilterMode { get; set; }

        private IEnumerable Items { get { return (DataSource as IListSource)?.GetList() ?? DataSource as IEnumerable ?? new object[0]; } }

        private static object Member(object item, string member)
        {
            return string.IsNullOrEmpty(member) ? item : TypeDescriptor.GetProperties(item).Find(member, false)?.GetValue(item);
        }

        /// <summary>The display member of the item whose value member equals the value.</summary>
        internal string GetDisplayText(object value)
        {
            if (value == null || value == DBNull.Value) return NullText;
            foreach (var item in Items)
                if (Equals(Member(item, ValueMember), value)) return Convert.ToString(Member(item, DisplayMember));
            return Convert.ToString(value);
        }

        /// <summary>The value member of the item shown as this text.</summary>
        internal object GetValue(string text)
        {
            foreach (var item in Items)
                if (Convert.ToString(Member(item, DisplayMember)) == text) return Member(item, ValueMember);
            return null;
        }
    }

    /// <summary>A time editor; the grid column's DisplayFormat gives the shown format.</summary>
    public class RepositoryItemTimeEdit : RepositoryItem
    {
    }
}
