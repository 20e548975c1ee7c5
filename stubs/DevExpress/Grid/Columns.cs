// Stand-in for DevExpress grid columns, sort info, DevExpress.Data enums and DevExpress.Xpo.ViewRecord
// (see README.md, Stand-ins). Written from the library's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }

    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
}

namespace DevExpress.Xpo
{
    /// <summary>One record of a view: values by property name.</summary>
    public class ViewRecord
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public object this[string name]
        {
            get { return m_values.TryGetValue(name, out var v) ? v : null; }
            set { m_values[name] = value; }
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    using DevExpress.Data;

    public class OptionsColumn
    {
        internal GridColumn Column;
        private bool m_allowEdit = true;
        public bool AllowEdit { get { return m_allowEdit; } set { m_allowEdit = value; Column?.Changed(false); } }
        public bool TabStop { get; set; } = true;
    }

    public class GridColumn
    {
        private string m_caption, m_fieldName = string.Empty;
        private int m_width = 75, m_visibleIndex = -1;
        private bool m_visible = true;
        private UnboundColumnType m_unboundType;
        private RepositoryItem m_edit;

        public GridColumn() { OptionsColumn = new OptionsColumn { Column = this }; }

        /// <summary>The view this column belongs to (set when added to its Columns).</summary>
        internal ColumnView View { get; set; }
        public string Name { get; set; } = string.Empty;
        public string FieldName { get { return m_fieldName; } set { m_fieldName = value ?? string.Empty; Changed(true); } }
        /// <summary>Header text; the field name while no caption is set.</summary>
        public string Caption { get { return string.IsNullOrEmpty(m_caption) ? m_fieldName : m_caption; } set { m_caption = value; Changed(false); } }
        public int Width { get { return m_width; } set { m_width = value; Changed(false); } }
        public bool Visible { get { return m_visible; } set { m_visible = value; Changed(false); } }
        public int VisibleIndex { get { return m_visible ? m_visibleIndex : -1; } set { m_visibleIndex = value; Visible = value >= 0; } }
        public UnboundColumnType UnboundType { get { return m_unboundType; } set { m_unboundType = value; Changed(true); } }
        public RepositoryItem ColumnEdit { get { return m_edit; } set { m_edit = value; Changed(false); } }
        public OptionsColumn OptionsColumn { get; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        /// <summary>Grouping level, -1 when the view is not grouped by this column.</summary>
        public int GroupIndex { get; internal set; } = -1;

        /// <summary>Groups the view by this column, after the columns already grouped.</summary>
        public void Group()
        {
            if (GroupIndex >= 0 || View == null) return;
            GroupIndex = View.GroupCount;
            Changed(true);
        }

        internal void Changed(bool data) { View?.Invalidate(data); }

        public override string ToString() { return Caption; }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly ColumnView m_view;

        public GridColumnCollection(ColumnView view) { m_view = view; }

        /// <summary>The column with this field name, else with this name; null if none.</summary>
        public GridColumn this[string fieldName]
        {
            get
            {
                foreach (GridColumn c in this) if (c.FieldName == fieldName) return c;
                foreach (GridColumn c in this) if (c.Name == fieldName) return c;
                return null;
            }
        }

        /// <summary>Adds a hidden column for the field.</summary>
        public GridColumn AddField(string fieldName)
        {
            var c = new GridColumn { FieldName = fieldName, Name = "col" + fieldName, Visible = false };
            Add(c);
            return c;
        }

        public GridColumn AddVisible(string fieldName) { return AddVisible(fieldName, null); }

        public GridColumn AddVisible(string fieldName, string caption)
        {
            var c = new GridColumn { FieldName = fieldName, Name = "col" + fieldName, Caption = caption };
            Add(c);
            return c;
        }

        public void AddRange(GridColumn[] columns) { foreach (var c in columns) Add(c); }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = m_view;
            base.InsertItem(index, item);
            m_view.Invalidate(true);
        }

        protected override void RemoveItem(int index)
        {
            this[index].View = null;
            base.RemoveItem(index);
            m_view.Invalidate(true);
        }

        protected override void ClearItems()
        {
            foreach (var c in this) c.View = null;
            base.ClearItems();
            m_view.Invalidate(true);
        }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }

    public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
    {
        private readonly ColumnView m_view;

        public GridColumnSortInfoCollection(ColumnView view) { m_view = view; }

        public void AddRange(GridColumnSortInfo[] infos) { foreach (var i in infos) Items.Add(i); m_view.Invalidate(true); }

        protected override void InsertItem(int index, GridColumnSortInfo item) { base.InsertItem(index, item); m_view.Invalidate(true); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); m_view.Invalidate(true); }
        protected override void ClearItems() { base.ClearItems(); m_view.Invalidate(true); }
    }
}
