// Stand-in for the DevExpress grid views (BaseView, GridView, CardView and their options; see
// README.md, Stand-ins). Written from the library's callers: a view reads the rows of its grid's
// data source, sorts and groups them and shows them in the grid's DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpo;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

    public class CustomColumnDataEventArgs : EventArgs
    {
        internal CustomColumnDataEventArgs(GridColumn column, object row, object value, bool isGetData)
        {
            Column = column; Row = row; Value = value; IsGetData = isGetData;
        }
        public GridColumn Column { get; }
        public object Row { get; }
        public object Value { get; set; }
        public bool IsGetData { get; }
        public bool IsSetData { get { return !IsGetData; } }
    }

    /// <summary>Base of the options classes: a change re-applies the options to the shown grid.</summary>
    public abstract class ViewOptions
    {
        internal ColumnView View;
        protected void Set<T>(ref T field, T value) { field = value; View?.Invalidate(false); }
    }

    public class ColumnViewOptionsBehavior : ViewOptions
    {
        private bool m_editable = true;
        private DefaultBoolean m_allowAddRows = DefaultBoolean.Default;
        public bool Editable { get { return m_editable; } set { Set(ref m_editable, value); } }
        public DefaultBoolean AllowAddRows { get { return m_allowAddRows; } set { Set(ref m_allowAddRows, value); } }
    }

    public class BaseView : Component, ISupportInitialize
    {
        private GridControl m_grid;

        public string Name { get; set; } = string.Empty;
        public event EventHandler DoubleClick;

        public GridControl GridControl
        {
            get { return m_grid; }
            set { if (m_grid == value) return; m_grid = value; if (value != null && !value.ViewCollection.Contains(this)) value.ViewCollection.Add(this); OnGridChanged(); }
        }

        internal virtual void OnGridChanged() { }
        internal virtual void OnSourceChanged() { }
        internal void RaiseDoubleClick(EventArgs e) { DoubleClick?.Invoke(this, e); }

        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }

    /// <summary>A view of columns and rows: reads, sorts and groups the source rows and shows them.</summary>
    public class ColumnView : BaseView
    {
        internal const int InvalidHandle = int.MinValue;

        private sealed class GroupRow
        {
            public int Level, Parent;
            public GridColumn Column;
            public object Value;
            public readonly List<int> Children = new List<int>();
        }

        private int m_lock, m_self;
        private bool m_dirty = true, m_pending, m_rendering;
        private PropertyDescriptorCollection m_props;
        private List<object> m_rows = new List<object>();          // data rows in view order (handle = index)
        private List<object[]> m_vals = new List<object[]>();      // their values, by Columns index
        private List<int> m_parents = new List<int>();             // group handle of each data row
        private readonly List<GroupRow> m_groups = new List<GroupRow>(); // group handle -1-i
        private readonly List<int> m_top = new List<int>();
        private readonly HashSet<object> m_checked = new HashSet<object>();
        private List<GridColumn> m_shown = new List<GridColumn>();

        internal readonly GridOptionsView m_optView;
        internal readonly GridOptionsSelection m_optSel;

        public ColumnView()
        {
            Columns = new GridColumnCollection(this);
            SortInfo = new GridColumnSortInfoCollection(this);
            OptionsBehavior = new ColumnViewOptionsBehavior { View = this };
            m_optView = new GridOptionsView { View = this };
            m_optSel = new GridOptionsSelection { View = this };
        }

        public GridColumnCollection Columns { get; }
        public GridColumnSortInfoCollection SortInfo { get; }
        public ColumnViewOptionsBehavior OptionsBehavior { get; }
        public event CustomColumnDataEventHandler CustomUnboundColumnData;

        public int RowCount { get { EnsureData(); return m_rows.Count; } }
        public int GroupCount { get { return Columns.Count(c => c.GroupIndex >= 0); } }
        public GridColumn[] GroupedColumns { get { return Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToArray(); } }

        public override void BeginInit() { BeginUpdate(); }
        public override void EndInit() { EndUpdate(); }
        public void BeginUpdate() { m_lock++; }
        public void EndUpdate() { if (m_lock > 0) m_lock--; Invalidate(false); }

        private IList List { get { return GridControl?.List; } }
        private DataGridView Grid { get { return GridControl != null && GridControl.MainView == this ? GridControl.Grid : null; } }

        // ---- data ----

        internal override void OnGridChanged() { OnSourceChanged(); }

        internal override void OnSourceChanged()
        {
            IList list = List;
            m_props = null;
            if (list != null)
            {
                var first = list.Count > 0 ? list[0] : null;
                if (first is DataRow dr)
                    m_props = ((ITypedList)dr.Table.DefaultView).GetItemProperties(null);
                else
                    m_props = ListBindingHelper.GetListItemProperties(list);
                if (Columns.Count == 0 && m_props != null)
                {
                    BeginUpdate();
                    foreach (PropertyDescriptor p in m_props)
                        if (p.IsBrowsable && !typeof(IList).IsAssignableFrom(p.PropertyType))
                            Columns.Add(new GridColumn { FieldName = p.Name, Name = "col" + p.Name, Caption = p.DisplayName });
                    m_lock--;
                }
            }
            m_checked.Clear();
            Invalidate(true);
        }

        /// <summary>Marks the rows (data) or only the display as out of date and refreshes what is shown.</summary>
        internal void Invalidate(bool data)
        {
            if (data) m_dirty = true;
            if (m_lock == 0 && !m_rendering && m_self == 0) Render();
        }

        /// <summary>The source changed on its own: refresh once, after the current batch of changes.</summary>
        internal void OnListChanged()
        {
            if (m_self > 0) return;
            m_dirty = true;
            var g = Grid;
            if (g == null || !g.IsHandleCreated) return;
            if (m_pending) return;
            m_pending = true;
            g.BeginInvoke((Action)(() => { m_pending = false; Invalidate(false); }));
        }

        private PropertyDescriptor Prop(object row, string field)
        {
            return m_props?.Find(field, false) ?? TypeDescriptor.GetProperties(row).Find(field, false);
        }

        private object ReadValue(object row, GridColumn col)
        {
            try
            {
                if (col.UnboundType != UnboundColumnType.Bound)
                {
                    var e = new CustomColumnDataEventArgs(col, row, null, true);
                    CustomUnboundColumnData?.Invoke(this, e);
                    return e.Value;
                }
                if (row is DataRow dr) return dr.Table.Columns.Contains(col.FieldName) ? dr[col.FieldName] : null;
                if (row is ViewRecord vr) return vr[col.FieldName];
                return Prop(row, col.FieldName)?.GetValue(row);
            }
            catch (Exception) { return null; }
        }

        private void WriteValue(int handle, int colIndex, object value)
        {
            var row = m_rows[handle];
            var col = Columns[colIndex];
            if (value == DBNull.Value) value = null;
            m_self++;
            try
            {
                if (col.UnboundType != UnboundColumnType.Bound)
                    CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(col, row, value, false));
                else if (row is DataRow dr) dr[col.FieldName] = value ?? DBNull.Value;
                else if (row is DataRowView drv) drv[col.FieldName] = value ?? DBNull.Value;
                else if (row is ViewRecord vr) vr[col.FieldName] = value;
                else
                {
                    var p = Prop(row, col.FieldName);
                    if (p != null && !p.IsReadOnly) p.SetValue(row, value);
                }
                m_vals[handle][colIndex] = ReadValue(row, col);
            }
            finally { m_self--; }
        }

        private static int CompareValues(object a, object b)
        {
            if (a == DBNull.Value) a = null;
            if (b == DBNull.Value) b = null;
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a.GetType() == b.GetType() && a is IComparable c) return c.CompareTo(b);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }

        /// <summary>Reads the source rows again, sorts them (grouped columns first) and builds the groups.</summary>
        private void EnsureData()
        {
            if (!m_dirty) return;
            m_dirty = false;
            var rows = new List<object>();
            var vals = new List<object[]>();
            IList list = List;
            if (list != null)
                for (int i = 0; i < list.Count; i++)
                {
                    var row = list[i];
                    var v = new object[Columns.Count];
                    for (int c = 0; c < v.Length; c++) v[c] = ReadValue(row, Columns[c]);
                    rows.Add(row);
                    vals.Add(v);
                }
            var keys = GroupedColumns.Select(c => new KeyValuePair<int, bool>(Columns.IndexOf(c), false))
                .Concat(SortInfo.Where(s => s.Column != null && s.Column.GroupIndex < 0 && Columns.Contains(s.Column) && s.SortOrder != ColumnSortOrder.None)
                    .Select(s => new KeyValuePair<int, bool>(Columns.IndexOf(s.Column), s.SortOrder == ColumnSortOrder.Descending)))
                .ToList();
            var order = Enumerable.Range(0, rows.Count).OrderBy(i => i, Comparer<int>.Create((x, y) =>
            {
                foreach (var k in keys)
                {
                    int r = CompareValues(vals[x][k.Key], vals[y][k.Key]);
                    if (r != 0) return k.Value ? -r : r;
                }
                return x.CompareTo(y);
            })).ToList();
            m_rows = order.Select(i => rows[i]).ToList();
            m_vals = order.Select(i => vals[i]).ToList();
            m_parents = Enumerable.Repeat(InvalidHandle, m_rows.Count).ToList();
            m_groups.Clear();
            m_top.Clear();
            BuildGroups(GroupedColumns, 0, 0, m_rows.Count, InvalidHandle, m_top);
        }

        private void BuildGroups(GridColumn[] grouped, int level, int start, int end, int parent, List<int> children)
        {
            if (level == grouped.Length)
            {
                for (int i = start; i < end; i++) { children.Add(i); m_parents[i] = parent; }
                return;
            }
            int ci = Columns.IndexOf(grouped[level]);
            for (int i = start, j; i < end; i = j)
            {
                object v = m_vals[i][ci];
                for (j = i + 1; j < end && CompareValues(m_vals[j][ci], v) == 0; j++) { }
                var g = new GroupRow { Level = level, Parent = parent, Column = grouped[level], Value = v };
                m_groups.Add(g);
                int handle = -m_groups.Count;
                children.Add(handle);
                BuildGroups(grouped, level + 1, i, j, handle, g.Children);
            }
        }

        private GroupRow GetGroup(int handle)
        {
            EnsureData();
            int i = -handle - 1;
            return handle < 0 && i < m_groups.Count ? m_groups[i] : null;
        }

        public object GetRow(int rowHandle)
        {
            EnsureData();
            return rowHandle >= 0 && rowHandle < m_rows.Count ? m_rows[rowHandle] : null;
        }

        public object GetFocusedRow() { return GetRow(FocusedRowHandle); }

        /// <summary>
        /// FocusedRowHandle is internal and read-only in this stub, taken from the grid's current
        /// row, unlike DevExpress, where FocusedRowHandle is a public property that can also be set
        /// to move the focus.
        /// </summary>
        internal int FocusedRowHandle
        {
            get
            {
                EnsureData();
                return Grid?.CurrentRow?.Tag is int h ? h : InvalidHandle;
            }
        }

        public bool IsValidRowHandle(int rowHandle)
        {
            EnsureData();
            return rowHandle >= 0 ? rowHandle < m_rows.Count : GetGroup(rowHandle) != null;
        }

        public bool IsGroupRow(int rowHandle) { return GetGroup(rowHandle) != null; }

        public int GetChildRowCount(int rowHandle) { return GetGroup(rowHandle)?.Children.Count ?? 0; }

        /// <summary>The child's handle: a data row (0..) or a nested group (-1..); invalid past the end.</summary>
        public int GetChildRowHandle(int rowHandle, int childIndex)
        {
            var g = GetGroup(rowHandle);
            return g != null && childIndex >= 0 && childIndex < g.Children.Count ? g.Children[childIndex] : InvalidHandle;
        }

        /// <summary>The group holding the row; an invalid handle for a top-level row.</summary>
        public int GetParentRowHandle(int rowHandle)
        {
            EnsureData();
            if (rowHandle >= 0) return rowHandle < m_parents.Count ? m_parents[rowHandle] : InvalidHandle;
            return GetGroup(rowHandle)?.Parent ?? InvalidHandle;
        }

        /// <summary>"Caption: value" of a group row.</summary>
        public string GetGroupRowDisplayText(int rowHandle)
        {
            var g = GetGroup(rowHandle);
            return g == null ? string.Empty : g.Column.Caption + ": " + GetDisplayText(g.Column, g.Value);
        }

        internal static string GetDisplayText(GridColumn col, object value)
        {
            return col.ColumnEdit is RepositoryItemLookUpEdit lu ? lu.GetDisplayText(value) : col.DisplayFormat.GetDisplayText(value);
        }

        public int[] GetSelectedRows()
        {
            EnsureData();
            var result = new List<int>();
            for (int h = 0; h < m_rows.Count; h++) if (IsSelected(h)) result.Add(h);
            if (result.Count == 0 && !m_optSel.MultiSelect && FocusedRowHandle >= 0) result.Add(FocusedRowHandle);
            return result.ToArray();
        }

        public bool IsRowSelected(int rowHandle)
        {
            EnsureData();
            return rowHandle >= 0 && rowHandle < m_rows.Count && (IsSelected(rowHandle) || !m_optSel.MultiSelect && rowHandle == FocusedRowHandle);
        }

        private bool CheckBoxes { get { return m_optSel.MultiSelect && m_optSel.MultiSelectMode == GridMultiSelectMode.CheckBoxRowSelect; } }

        private bool IsSelected(int handle)
        {
            if (CheckBoxes) return m_checked.Contains(m_rows[handle]);
            var g = Grid;
            if (g == null || !m_optSel.MultiSelect) return false;
            foreach (DataGridViewRow r in g.Rows)
                if (r.Tag is int h && h == handle)
                    return r.Selected || r.Cells.Cast<DataGridViewCell>().Any(c => c.Selected);
            return false;
        }

        /// <summary>Ends the cell editor, writing its value to the row.</summary>
        public void CloseEditor() { Grid?.EndEdit(); }

        /// <summary>Commits the focused row to the source (also a new row).</summary>
        public void UpdateCurrentRow()
        {
            CloseEditor();
            var g = Grid;
            if (g == null) return;
            foreach (DataGridViewRow r in g.Rows)
                if (r.Tag == null && !r.IsNewRow) CommitRow(r);
            if (g.CurrentRow != null) CommitRow(g.CurrentRow);
        }

        // ---- display ----

        private bool CanAddRows
        {
            get
            {
                var list = List;
                if (list == null || list.IsFixedSize || list.IsReadOnly || !OptionsBehavior.Editable
                    || OptionsBehavior.AllowAddRows == DefaultBoolean.False || m_optView.NewItemRowPosition == NewItemRowPosition.None)
                    return false;
                if (list is IBindingList bl) return bl.AllowNew;
                var t = ListBindingHelper.GetListItemType(list);
                return t != null && !t.IsAbstract && (t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null);
            }
        }

        private DataGridViewColumn CreateGridColumn(GridColumn col)
        {
            Type type = col.UnboundType == UnboundColumnType.Bound ? m_props?.Find(col.FieldName, false)?.PropertyType : UnboundTypes[(int)col.UnboundType];
            type = Nullable.GetUnderlyingType(type ?? typeof(object)) ?? type ?? typeof(object);
            DataGridViewColumn dc;
            if (col.ColumnEdit is RepositoryItemLookUpEdit lu && lu.DataSource != null)
                dc = new DataGridViewComboBoxColumn
                {
                    CellTemplate = new LookUpCell(), DataSource = lu.DataSource, DisplayMember = lu.DisplayMember ?? string.Empty, ValueMember = lu.ValueMember ?? string.Empty,
                    DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing, FlatStyle = FlatStyle.Flat
                };
            else if (type == typeof(bool))
                dc = new DataGridViewCheckBoxColumn();
            else
                dc = new DataGridViewTextBoxColumn();
            dc.ValueType = type;
            dc.Tag = col;
            dc.Name = col.Name;
            dc.HeaderText = col.Caption;
            dc.Width = Math.Max(col.Width, 20);
            dc.FillWeight = Math.Max(col.Width, 1);
            var prop = col.UnboundType == UnboundColumnType.Bound ? m_props?.Find(col.FieldName, false) : null;
            dc.ReadOnly = !OptionsBehavior.Editable || !col.OptionsColumn.AllowEdit || prop != null && prop.IsReadOnly;
            if (col.DisplayFormat.FormatType != FormatType.None) dc.DefaultCellStyle.Format = col.DisplayFormat.FormatString;
            dc.SortMode = DataGridViewColumnSortMode.Programmatic;
            var sort = SortInfo.FirstOrDefault(s => s.Column == col);
            if (sort != null && sort.SortOrder != ColumnSortOrder.None)
                dc.HeaderCell.SortGlyphDirection = sort.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending;
            return dc;
        }

        private static readonly Type[] UnboundTypes = { null, typeof(int), typeof(decimal), typeof(DateTime), typeof(string), typeof(bool), typeof(object) };

        /// <summary>The visible columns in display order.</summary>
        internal List<GridColumn> VisibleColumns
        {
            get
            {
                var cols = Columns.Where(c => c.Visible).ToList();
                return cols.OrderBy(c => c.VisibleIndex >= 0 ? c.VisibleIndex : int.MaxValue).ThenBy(c => cols.IndexOf(c)).ToList();
            }
        }

        /// <summary>All handles in display order: each group row followed by its children.</summary>
        internal List<int> DisplayHandles()
        {
            EnsureData();
            var result = new List<int>();
            Action<int> add = null;
            // Every group's children are always added after it, so all groups show expanded and
            // none can be collapsed in this stub, unlike DevExpress, where group rows start
            // collapsed unless OptionsBehavior.AutoExpandAllGroups is set.
            add = h => { result.Add(h); if (h < 0) foreach (int c in m_groups[-h - 1].Children) add(c); };
            foreach (int h in m_top) add(h);
            return result;
        }

        internal object GetRowCellValue(int handle, GridColumn col) { return m_vals[handle][Columns.IndexOf(col)]; }

        /// <summary>The named field of the row, read through its property; null without one.</summary>
        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            // Only the row object's own property is read here, so an unbound column's field or a
            // group row handle gives null in this stub, unlike DevExpress, which returns the
            // unbound value through CustomUnboundColumnData and, for a group row, the group value
            // of the grouped column.
            object row = GetRow(rowHandle);
            return row == null ? null : Prop(row, fieldName)?.GetValue(row);
        }

        private void Render()
        {
            var g = Grid;
            if (g == null) return;
            m_rendering = true;
            try
            {
                EnsureData();
                GridControl.ApplyCaption(m_optView.ShowViewCaption ? (this as GridView)?.ViewCaption : null);
                g.Rows.Clear();
                g.Columns.Clear();
                g.MultiSelect = m_optSel.MultiSelect;
                g.SelectionMode = m_optSel.MultiSelect && m_optSel.MultiSelectMode == GridMultiSelectMode.CellSelect
                    ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
                g.AutoSizeColumnsMode = m_optView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
                if (CheckBoxes)
                    g.Columns.Add(new DataGridViewCheckBoxColumn { Name = "\u0001check", HeaderText = string.Empty, Width = 30, FillWeight = 1, ReadOnly = true, Frozen = true, AutoSizeMode = DataGridViewAutoSizeColumnMode.None });
                m_shown = VisibleColumns;
                foreach (var col in m_shown) g.Columns.Add(CreateGridColumn(col));
                g.AllowUserToAddRows = CanAddRows && g.Columns.Count > 0;
                if (g.Columns.Count == 0) return;
                var idx = m_shown.Select(c => Columns.IndexOf(c)).ToArray();
                int off = CheckBoxes ? 1 : 0;
                foreach (int h in DisplayHandles())
                {
                    var cells = new object[idx.Length + off];
                    if (h >= 0)
                    {
                        if (off == 1) cells[0] = m_checked.Contains(m_rows[h]);
                        for (int i = 0; i < idx.Length; i++) cells[i + off] = m_vals[h][idx[i]];
                    }
                    var r = g.Rows[g.Rows.Add(cells)];
                    r.Tag = h;
                    if (h < 0) r.ReadOnly = true;
                }
            }
            finally { m_rendering = false; }
        }

        // ---- input from the grid (called by GridControl) ----

        /// <summary>Writes the row's changed cells to the source, creating the source row for a new row.</summary>
        internal void SyncRow(int rowIndex)
        {
            var g = Grid;
            if (m_rendering || g == null || rowIndex < 0 || rowIndex >= g.Rows.Count) return;
            var r = g.Rows[rowIndex];
            foreach (DataGridViewCell cell in r.Cells)
            {
                if (!(g.Columns[cell.ColumnIndex].Tag is GridColumn col)) continue;
                object v = cell.Value == DBNull.Value ? null : cell.Value;
                if (!(r.Tag is int h))
                {
                    if (v == null) continue;
                    r.Tag = h = AddSourceRow();
                }
                if (h < 0) return;
                int ci = Columns.IndexOf(col);
                object old = m_vals[h][ci] == DBNull.Value ? null : m_vals[h][ci];
                if (!Equals(v, old)) WriteValue(h, ci, v);
            }
        }

        /// <summary>Creates a row in the source for the grid's new-item row; returns its handle.</summary>
        private int AddSourceRow()
        {
            var list = List;
            if (list == null) return InvalidHandle;
            m_self++;
            try
            {
                object item;
                if (list is IBindingList bl && bl.AllowNew) item = bl.AddNew();
                else { item = Activator.CreateInstance(ListBindingHelper.GetListItemType(list)); list.Add(item); }
                m_rows.Add(item);
                m_vals.Add(Columns.Select(c => ReadValue(item, c)).ToArray());
                m_parents.Add(InvalidHandle);
                return m_rows.Count - 1;
            }
            finally { m_self--; }
        }

        internal void CommitRow(DataGridViewRow r)
        {
            SyncRow(r.Index);
            if (!(r.Tag is int h) || h < 0 || h >= m_rows.Count) return;
            m_self++;
            try
            {
                var item = m_rows[h];
                (item as IEditableObject)?.EndEdit();
                var list = List;
                if (list is ICancelAddNew can) can.EndNew(list.IndexOf(item));
            }
            finally { m_self--; }
        }

        /// <summary>Shows a lookup column's display member instead of its value.</summary>
        internal void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex >= 0 && Grid?.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn c && c.Tag is GridColumn col && col.ColumnEdit is RepositoryItemLookUpEdit lu)
            {
                e.Value = lu.GetDisplayText(e.Value);
                e.FormattingApplied = true;
            }
        }

        /// <summary>A lookup column's cell: Mono parses the chosen text here, without raising CellParsing.</summary>
        private sealed class LookUpCell : DataGridViewComboBoxCell
        {
            public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
            {
                return ((RepositoryItemLookUpEdit)((GridColumn)OwningColumn.Tag).ColumnEdit).GetValue(formattedValue as string);
            }
        }

        internal void OnCellClick(DataGridViewCellEventArgs e)
        {
            var g = Grid;
            if (g == null || e.RowIndex < 0) return;
            var r = g.Rows[e.RowIndex];
            if (e.ColumnIndex == 0 && CheckBoxes && r.Tag is int h)
            {
                var rows = h >= 0 ? new List<int> { h } : DisplayHandles().SkipWhile(x => x != h).Skip(1).TakeWhile(x => x >= 0 || GetGroup(x).Level > GetGroup(h).Level).Where(x => x >= 0).ToList();
                bool check = rows.Any(x => !m_checked.Contains(m_rows[x]));
                foreach (int x in rows) if (check) m_checked.Add(m_rows[x]); else m_checked.Remove(m_rows[x]);
                foreach (DataGridViewRow gr in g.Rows)
                    if (gr.Tag is int gh && gh >= 0) gr.Cells[0].Value = m_checked.Contains(m_rows[gh]);
            }
        }

        internal void OnColumnHeaderClick(int columnIndex)
        {
            var g = Grid;
            if (g == null || columnIndex < 0 || !(g.Columns[columnIndex].Tag is GridColumn col)) return;
            var old = SortInfo.FirstOrDefault(s => s.Column == col);
            var order = old != null && old.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            BeginUpdate();
            // A header click always replaces the whole sort with this one column, so Shift-click
            // cannot add a second sort column in this stub, as it can in DevExpress.
            SortInfo.Clear();
            SortInfo.Add(new GridColumnSortInfo(col, order));
            m_lock--;
            Invalidate(true);
        }

        internal void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            if (!m_rendering && e.Column.Tag is GridColumn col) { m_lock++; col.Width = e.Column.Width; m_lock--; }
        }

        internal void PaintGroupRow(DataGridView g, DataGridViewRowPostPaintEventArgs e)
        {
            if (!(g.Rows[e.RowIndex].Tag is int h) || h >= 0) return;
            var grp = GetGroup(h);
            if (grp == null) return;
            var b = new Rectangle(g.RowHeadersVisible ? g.RowHeadersWidth : 0, e.RowBounds.Top, g.ClientSize.Width, e.RowBounds.Height - 1);
            e.Graphics.FillRectangle(SystemBrushes.Control, b);
            using (var f = new Font(g.Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, GetGroupRowDisplayText(h) + " (" + CountData(h) + ")", f,
                    new Rectangle(b.X + 4 + grp.Level * 16, b.Y, b.Width, b.Height), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }

        private int CountData(int h) { return h >= 0 ? 1 : m_groups[-h - 1].Children.Sum(CountData); }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }

    public enum NewItemRowPosition { None, Top, Bottom }

    public class GridOptionsView : ViewOptions
    {
        private bool m_autoWidth = true, m_groupPanel = true, m_caption;
        private NewItemRowPosition m_newRow = NewItemRowPosition.None;
        public bool ColumnAutoWidth { get { return m_autoWidth; } set { Set(ref m_autoWidth, value); } }
        /// <summary>
        /// ShowGroupPanel is stored but never read, so no group panel is ever drawn in this stub,
        /// unlike DevExpress, where the group panel shows above the column headers while this is
        /// true.
        /// </summary>
        public bool ShowGroupPanel { get { return m_groupPanel; } set { Set(ref m_groupPanel, value); } }
        public bool ShowViewCaption { get { return m_caption; } set { Set(ref m_caption, value); } }
        /// <summary>
        /// Only None against any other value matters here: Top still puts the new-item row at the
        /// bottom, since the DataGridView always shows its new row last, unlike DevExpress, which
        /// shows it above the data rows.
        /// </summary>
        public NewItemRowPosition NewItemRowPosition { get { return m_newRow; } set { Set(ref m_newRow, value); } }
    }

    public class GridOptionsSelection : ViewOptions
    {
        private bool m_multi, m_focusedCell = true;
        private GridMultiSelectMode m_mode;
        public bool MultiSelect { get { return m_multi; } set { Set(ref m_multi, value); } }
        public GridMultiSelectMode MultiSelectMode { get { return m_mode; } set { Set(ref m_mode, value); } }
        /// <summary>
        /// EnableAppearanceFocusedCell is stored but never read, so it changes nothing in this
        /// stub, unlike DevExpress, where it sets whether the focused cell is painted apart from
        /// the rest of the focused row.
        /// </summary>
        public bool EnableAppearanceFocusedCell { get { return m_focusedCell; } set { Set(ref m_focusedCell, value); } }
    }

    /// <summary>Master-detail settings; details are not shown by this stand-in.</summary>
    public class GridOptionsDetail
    {
        public bool EnableMasterViewMode { get; set; } = true;
        public bool AllowExpandEmptyDetails { get; set; }
    }

    public class GridView : ColumnView
    {
        private string m_caption = string.Empty;

        public GridOptionsView OptionsView { get { return m_optView; } }
        public GridOptionsSelection OptionsSelection { get { return m_optSel; } }
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public string ViewCaption { get { return m_caption; } set { m_caption = value ?? string.Empty; Invalidate(false); } }
    }
}

namespace DevExpress.XtraGrid.Views.Card
{
    using DevExpress.XtraGrid.Views.Base;

    /// <summary>A card view; this stand-in shows its records as rows.</summary>
    public class CardView : ColumnView
    {
    }
}
