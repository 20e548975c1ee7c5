// Stand-in for DevExpress.XtraGrid.GridControl (see README.md, Stand-ins): a control showing its
// main view's rows in a docked DataGridView, with Excel export through NPOI.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace DevExpress.XtraGrid
{
    public class ViewRepositoryCollection : Collection<BaseView>
    {
        private readonly GridControl m_grid;

        internal ViewRepositoryCollection(GridControl grid) { m_grid = grid; }

        public void AddRange(BaseView[] views) { foreach (var v in views) Add(v); }

        protected override void InsertItem(int index, BaseView item)
        {
            base.InsertItem(index, item);
            item.GridControl = m_grid;
        }
    }

    public class GridControl : UserControl, ISupportInitialize
    {
        private object m_dataSource;
        private IList m_list;
        private BaseView m_mainView, m_focusedView;
        private readonly Label m_caption = new Label { Dock = DockStyle.Top, Visible = false, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, Height = 22 };

        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToDeleteRows = false, AllowUserToResizeRows = false,
            BorderStyle = System.Windows.Forms.BorderStyle.None, BackgroundColor = System.Drawing.SystemColors.Window, RowHeadersWidth = 24,
            // Its own: Mono rebinds the grid, ending the edit, when a lookup cell's list makes the form's binding context.
            BindingContext = new BindingContext()
        };

        public GridControl()
        {
            ViewCollection = new ViewRepositoryCollection(this);
            Controls.Add(Grid);
            Controls.Add(m_caption);
            Grid.KeyUp += (s, e) => OnKeyUp(e);
            Grid.MouseUp += (s, e) => OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, e.X + Grid.Left, e.Y + Grid.Top, e.Delta));
            Grid.DoubleClick += (s, e) => m_mainView?.RaiseDoubleClick(e);
            Grid.CellValueChanged += (s, e) => View?.SyncRow(e.RowIndex);
            // Mono stores a new row's value after these events: sync again once it is there.
            Grid.CellEndEdit += (s, e) => { View?.SyncRow(e.RowIndex); if (Grid.IsHandleCreated) Grid.BeginInvoke((Action)(() => View?.SyncRow(e.RowIndex))); };
            Grid.CellFormatting += (s, e) => View?.OnCellFormatting(e);
            Grid.RowValidated += (s, e) => { if (e.RowIndex < Grid.Rows.Count) View?.CommitRow(Grid.Rows[e.RowIndex]); };
            Grid.CellClick += (s, e) => View?.OnCellClick(e);
            Grid.ColumnHeaderMouseClick += (s, e) => { if (e.Button == MouseButtons.Left) View?.OnColumnHeaderClick(e.ColumnIndex); };
            Grid.ColumnWidthChanged += (s, e) => View?.OnColumnWidthChanged(e);
            Grid.RowPostPaint += (s, e) => View?.PaintGroupRow(Grid, e);
            Grid.DataError += (s, e) => e.ThrowException = false;
            Grid.CurrentCellDirtyStateChanged += (s, e) => { if (Grid.CurrentCell is DataGridViewCheckBoxCell) Grid.CommitEdit(DataGridViewDataErrorContexts.Commit); };
        }

        private ColumnView View { get { return m_mainView as ColumnView; } }

        public ViewRepositoryCollection ViewCollection { get; }
        /// <summary>
        /// Only stored in this stub with no effect, since no detail views are shown; DevExpress
        /// uses it to limit master-detail views to the predefined levels.
        /// </summary>
        public bool ShowOnlyPredefinedDetails { get; set; }

        /// <summary>IList, IListSource (DataTable, ...) or an array; the main view shows its rows.</summary>
        public object DataSource
        {
            get { return m_dataSource; }
            set
            {
                if (m_list is IBindingList old) old.ListChanged -= OnListChanged;
                m_dataSource = value;
                m_list = value is IListSource ls ? ls.GetList() : value as IList;
                if (m_list is IBindingList bl) bl.ListChanged += OnListChanged;
                foreach (var v in ViewCollection) v.OnSourceChanged();
            }
        }

        internal IList List { get { return m_list; } }

        public BaseView MainView
        {
            get { return m_mainView; }
            set
            {
                m_mainView = value;
                if (value != null)
                {
                    if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                    value.OnSourceChanged();
                }
            }
        }

        public BaseView FocusedView
        {
            get { return m_focusedView ?? m_mainView; }
            set { m_focusedView = value; }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e) { View?.OnListChanged(); }

        internal void ApplyCaption(string caption)
        {
            m_caption.Text = caption ?? string.Empty;
            m_caption.Visible = !string.IsNullOrEmpty(caption);
        }

        /// <summary>Makes the main view read its source and fill its columns now.</summary>
        public void ForceInitialize() { View?.Invalidate(true); }

        public void BeginInit() { }
        public void EndInit() { }

        public void ExportToXls(string filePath) { Export(filePath, new HSSFWorkbook()); }
        public void ExportToXlsx(string filePath) { Export(filePath, new XSSFWorkbook()); }

        /// <summary>Writes the main view's visible columns and rows (group rows as their text) to a workbook file.</summary>
        private void Export(string filePath, IWorkbook book)
        {
            var view = View;
            ISheet sheet = book.CreateSheet(NPOI.SS.Util.WorkbookUtil.CreateSafeSheetName(string.IsNullOrEmpty(view?.Name) ? "Sheet1" : view.Name));
            if (view != null)
            {
                var bold = book.CreateCellStyle();
                var font = book.CreateFont();
                font.IsBold = true;
                bold.SetFont(font);
                var date = book.CreateCellStyle();
                date.DataFormat = book.CreateDataFormat().GetFormat("yyyy-mm-dd hh:mm:ss");
                var cols = view.VisibleColumns;
                IRow row = sheet.CreateRow(0);
                for (int c = 0; c < cols.Count; c++)
                {
                    var cell = row.CreateCell(c);
                    cell.SetCellValue(cols[c].Caption);
                    cell.CellStyle = bold;
                }
                int r = 1;
                foreach (int h in view.DisplayHandles())
                {
                    row = sheet.CreateRow(r++);
                    if (h < 0)
                    {
                        var cell = row.CreateCell(0);
                        cell.SetCellValue(view.GetGroupRowDisplayText(h));
                        cell.CellStyle = bold;
                        continue;
                    }
                    for (int c = 0; c < cols.Count; c++)
                    {
                        object v = view.GetRowCellValue(h, cols[c]);
                        if (v == null || v == DBNull.Value) continue;
                        var cell = row.CreateCell(c);
                        if (v is bool b) cell.SetCellValue(b);
                        else if (v is DateTime d) { cell.SetCellValue(d); cell.CellStyle = date; }
                        else if (v is IConvertible && !(v is string) && !(v is char) && !(v is Enum)) cell.SetCellValue(Convert.ToDouble(v));
                        else cell.SetCellValue(ColumnView.GetDisplayText(cols[c], v));
                    }
                }
            }
            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                book.Write(fs);
        }
    }
}
