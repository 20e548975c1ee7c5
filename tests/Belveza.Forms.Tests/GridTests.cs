/*
 * Checks CheckDataListDialog, the Excel export context menu, attribute-driven grids from
 * WinFormsControlBuilder.InstallGrid, and the GridView and GridControl helpers for lookup and time
 * columns, selection traversal, column widths and row deletion. Grids are placed on a shown host
 * form, and the first visible DataGridView inside each one is driven directly. Clicks, key presses
 * and mouse releases are simulated by invoking non-public handlers through reflection. Rows are
 * found by the row handle kept in each row's Tag. Exported workbooks are read back with NPOI to
 * check cell text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Belveza.Forms.Attributes;
using Belveza.Forms.ControlBuilder;
using DevExpress.Data;
using DevExpress.Xpo;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Belveza.Forms.Tests
{
    public class GridTests
    {
        public class Customer
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// GroupBy names a missing property, "Nothing". Only Region ends up grouped, so names with
        /// no matching property are ignored.
        /// </summary>
        [DataView(Caption = "Orders", Editable = true, GroupBy = new[] { "Region", "Nothing" })]
        public class Order
        {
            // Rank orders the columns Number (1), CustomerId (2), Region (3). Note has no DataCell
            // and gets no column.
            [DataCell(Rank = 3, Visible = false)]
            public string Region { get; set; }
            [DataCell(Caption = "No.", Width = 60, Rank = 1)]
            public int Number { get; set; }
            // The reference type makes CustomerId a lookup column that shows Customer.Name and
            // stores Customer.Id.
            [DataCell(Rank = 2, ReferenceType = typeof(Customer), DisplayMember = "Name", ValueMember = "Id")]
            public int CustomerId { get; set; }
            public string Note { get; set; }
        }

        public class Doc
        {
            /// <summary>
            /// In context objects, a null list property is skipped when the lookup source is
            /// searched.
            /// </summary>
            public List<Customer> Empty { get; set; }
            public BindingList<Customer> Customers { get; set; }
        }

        /// <summary>
        /// The Label added first means the dialog must locate the GridControl among the prototype's
        /// children, not take the first child.
        /// </summary>
        public class ProtoGrid : UserControl
        {
            public ProtoGrid()
            {
                var grid = new GridControl();
                var view = new GridView();
                grid.MainView = view;
                Controls.Add(new Label());
                Controls.Add(grid);
            }
        }

        /// <summary>
        /// These types cover lookup member detection: Oid over Guid, Name or DisplayName for
        /// display, a Guid-only key, and a type with no recognisable members.
        /// </summary>
        class Lookup1 { public Guid Guid { get; set; } public int Oid { get; set; } public string Alias { get; set; } public string Name { get; set; } }
        class Lookup2 { public int Id { get; set; } public string DisplayName { get; set; } public string Name { get; set; } }
        class Lookup3 { public Guid Guid { get; set; } public string Text { get; set; } }
        class Lookup4 { public int Code { get; set; } }

        static readonly Customer[] Customers = { new Customer { Id = 1, Name = "Ann" }, new Customer { Id = 2, Name = "Bob" } };

        static void Call(object target, string method, object arg)
        {
            // The method is bound by the argument's exact runtime type among non-public instance
            // methods.
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { arg.GetType() }, null).Invoke(target, new[] { arg });
        }

        static DataGridView Inner(Control root)
        {
            return Ui.All<DataGridView>(root).First(g => g.Visible);
        }

        static DataGridViewRow DataRow(DataGridView g, int handle)
        {
            // Rows are matched by the row handle in Tag, not by display index, because grouping
            // can reorder them on screen.
            return g.Rows.Cast<DataGridViewRow>().First(r => r.Tag is int h && h == handle);
        }

        /// <summary>Right-clicks the grid, picks "Export to Excel" and saves to path in the save dialog.</summary>
        static void ExportByContextMenu(GridControl grid, string path)
        {
            // A right-button release inside the grid opens its context menu.
            Call(Inner(grid), "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 20, 20, 0));
            // Mono keeps every ToolStrip in ToolStripManager.toolstrips: the shown popup is one of them.
            var strips = (IEnumerable<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // The last visible ContextMenuStrip is taken as the popup just opened.
            var menu = strips.Select(w => w.Target).OfType<ContextMenuStrip>().LastOrDefault(m => m.Visible);
            var item = menu?.Items.Cast<ToolStripItem>().FirstOrDefault(i => i.Text == "Export to Excel");
            // Without the menu item nothing is exported, and the calling test then fails when it
            // reads the file.
            if (item == null)
                return;
            Ui.OnForm<Form>(f =>
            {
                // The save dialog's file name box is recognised by its default text "Export.xlsx";
                // if it is absent, Cancel is pressed so the dialog cannot stay open.
                var name = Ui.All<ComboBox>(f).FirstOrDefault(c => c.Text == "Export.xlsx");
                if (name != null)
                    name.Text = path;
                Ui.Press(f, name != null ? "Save" : "Cancel");
            }, f => f.GetType().Name == "DialogForm");
            item.PerformClick();
            menu.Close();
        }

        static List<string[]> ReadSheet(string path)
        {
            using (var fs = File.OpenRead(path))
            {
                // The extension picks the reader: ".xls" uses HSSFWorkbook and anything else uses
                // XSSFWorkbook.
                IWorkbook book = path.EndsWith(".xls") ? (IWorkbook)new HSSFWorkbook(fs) : new XSSFWorkbook(fs);
                var sheet = book.GetSheetAt(0);
                // Row 0 holds the headers, so rows[1] is the first data row. Two customers give
                // three rows.
                return Enumerable.Range(0, sheet.LastRowNum + 1).Select(r => sheet.GetRow(r).Cells.Select(c => c.ToString()).ToArray()).ToList();
            }
        }

        static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), "t1grid" + Guid.NewGuid().ToString("N") + ext);
        }

        static Form Host(Control c)
        {
            var form = new Form { Width = 600, Height = 400 };
            c.Dock = DockStyle.Fill;
            form.Controls.Add(c);
            form.Show();
            // DoEvents lets the form create handles and lay out the grid before tests touch it.
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void CheckDataListDialogReturnsCheckedRows()
        {
            var dlg = new CheckDataListDialog { DataCaption = "Pick customers", DataSource = Customers.ToList() };
            try
            {
                string caption = null;
                Ui.OnForm<CheckDataListDialog>(f =>
                {
                    caption = Ui.All<GroupBox>(f).First().Text;
                    var g = Inner(f);
                    // Clicking column 0 of the row with handle 1 checks Customers[1], the only row
                    // GetCheckedRows should return.
                    Call(g, "OnCellClick", new DataGridViewCellEventArgs(0, DataRow(g, 1).Index));
                    Ui.Press(f, "OK");
                });
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                Assert.Equal("Pick customers", caption);
                Assert.Equal(new object[] { Customers[1] }, dlg.GetCheckedRows());
                // In this single-selection dialog, no column can be edited.
                Assert.All(dlg.HookedGridView.Columns, c => Assert.False(c.OptionsColumn.AllowEdit));
            }
            finally
            {
                dlg.Dispose();
            }
        }

        [Fact]
        public void CheckDataListDialogUsesPrototypeGridAndExports()
        {
            var path = TempFile(".xlsx");
            var dlg = new CheckDataListDialog { DataGridControlPrototype = typeof(ProtoGrid), MultiSelect = true, DataSource = Customers.ToList() };
            try
            {
                Control shown = null;
                Ui.OnForm<CheckDataListDialog>(f =>
                {
                    var g = Inner(f);
                    // The grid's grandparent is the created prototype, which shows the dialog
                    // hosts a ProtoGrid instance.
                    shown = g.Parent.Parent;
                    Call(g, "OnCellClick", new DataGridViewCellEventArgs(0, DataRow(g, 0).Index));
                    ExportByContextMenu(f.HookedGridView.GridControl, path);
                    Ui.Press(f, "OK");
                });
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                Assert.IsType<ProtoGrid>(shown);
                // The dialog passes the same DataSource instance to the grid.
                Assert.Same(dlg.DataSource, dlg.HookedGridView.GridControl.DataSource);
                // With MultiSelect on, the first column becomes editable.
                Assert.True(dlg.HookedGridView.Columns[0].OptionsColumn.AllowEdit);
                Assert.Equal(new object[] { Customers[0] }, dlg.GetCheckedRows());
                var rows = ReadSheet(path);
                // rows[2] is the second data row after the header, Bob with Id 2.
                Assert.Equal(new[] { "2", "Bob" }, rows[2]);
                dlg.MultiSelect = false;
                Assert.False(dlg.MultiSelect);
            }
            finally
            {
                dlg.Dispose();
                File.Delete(path);
            }
        }

        [Fact]
        public void ContextMenuExportsGridToExcel()
        {
            var path = TempFile(".xls");
            var grid = new GridControl { MainView = new GridView(), DataSource = Customers };
            var form = Host(grid);
            try
            {
                DialogTools.AttachGridControlContextMenu(grid);
                ExportByContextMenu(grid, path);
                var rows = ReadSheet(path);
                // One header row plus the two customers gives three rows.
                Assert.Equal(3, rows.Count);
                Assert.Equal(new[] { "1", "Ann" }, rows[1]);
            }
            finally
            {
                form.Dispose();
                File.Delete(path);
            }
        }

        [Fact]
        public void InstallGridBuildsColumnsLookupsGroupsAndDeletes()
        {
            var doc = new Doc { Customers = new BindingList<Customer>(Customers.ToList()) };
            var orders = new List<Order>
            {
                new Order { Number = 1, CustomerId = 2, Region = "South" },
                new Order { Number = 2, CustomerId = 1, Region = "North" },
            };
            var builder = new WinFormsControlBuilder();
            builder.ContextObjects.Add(doc);
            // Orders is the row source. Lookup lists for reference columns come from the builder's
            // ContextObjects.
            var grid = builder.InstallGrid(orders);
            var view = (GridView)grid.MainView;
            var form = Host(grid);
            try
            {
                Assert.Equal(new[] { "Number", "CustomerId", "Region" }, view.Columns.Select(c => c.FieldName));
                Assert.Equal("No.", view.Columns[0].Caption);
                Assert.Equal(60, view.Columns[0].Width);
                Assert.True(view.Columns[1].Visible);
                Assert.False(view.Columns[2].Visible);
                var lookup = (RepositoryItemLookUpEdit)view.Columns[1].ColumnEdit;
                // The lookup shares the Doc's BindingList instance rather than a copy.
                Assert.Same(doc.Customers, lookup.DataSource);
                Assert.Equal(new[] { "Region" }, view.GroupedColumns.Select(c => c.FieldName));
                Assert.True(view.OptionsView.ShowGroupPanel);
                Assert.Equal("Orders", view.ViewCaption);
                // Editable = true on the view attribute turns editing on and puts the new-item row
                // at the bottom.
                Assert.Equal(NewItemRowPosition.Bottom, view.OptionsView.NewItemRowPosition);

                var g = Inner(grid);
                // Grouping by Region sorts North before South, so handle 0 is orders[1] (North,
                // CustomerId 1), which displays as "Ann".
                var north = DataRow(g, 0);
                Assert.Equal("Ann", north.Cells[1].FormattedValue);
                g.CurrentCell = north.Cells[1];
                Assert.True(g.BeginEdit(true));
                var combo = (DataGridViewComboBoxEditingControl)g.EditingControl;
                combo.SelectedIndex = combo.FindStringExact("Bob");
                Assert.True(g.EndEdit());
                // Choosing "Bob" in the combo writes his Id, 2, back into the underlying order.
                Assert.Equal(2, orders[1].CustomerId);
                g.CurrentCell = north.Cells[0];
                Ui.OnMessageBox("Yes");
                Call(g, "OnKeyUp", new KeyEventArgs(Keys.Delete));
                // After Yes, the current North order (Number 2) is removed from the list and
                // Number 1 remains.
                Assert.Equal(new[] { 1 }, orders.Select(o => o.Number));
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void GetListDataSkipsNullListsAndFallsBackToEmptyList()
        {
            var builder = new WinFormsControlBuilder();
            var doc = new Doc { Customers = new BindingList<Customer>(Customers.ToList()) };
            // The first Doc has null Customers and is passed over; the lookup binds to the second
            // Doc's list.
            builder.ContextObjects.AddRange(new object[] { new Doc(), doc, new Doc() });
            var lookup = (RepositoryItemLookUpEdit)((GridView)builder.InstallGrid(new List<Order>()).MainView).Columns["CustomerId"].ColumnEdit;
            Assert.Same(doc.Customers, lookup.DataSource);

            // With no context objects, the lookup falls back to a new empty BindingList<Customer>.
            // editable: false disables editing and hides the new-item row.
            var plain = new WinFormsControlBuilder().InstallGrid(new List<Order>(), editable: false);
            var view = (GridView)plain.MainView;
            var empty = ((RepositoryItemLookUpEdit)view.Columns["CustomerId"].ColumnEdit).DataSource;
            Assert.IsType<BindingList<Customer>>(empty);
            Assert.Empty((IList)empty);
            Assert.False(view.OptionsBehavior.Editable);
            Assert.Equal(NewItemRowPosition.None, view.OptionsView.NewItemRowPosition);
        }

        [Fact]
        public void GridHelpersShowLookupAndTimeColumnsAndTraverseSelectedRows()
        {
            var table = new DataTable();
            table.Columns.Add("Start", typeof(DateTime));
            // The "Customer!Key" column name follows the <TypeName>!Key field name that
            // AddLookupEdit gives a lookup column.
            table.Columns.Add("Customer!Key", typeof(int));
            for (int i = 0; i < 3; i++)
                table.Rows.Add(new DateTime(2024, 1, 1, 8 + i, 30, 0), i % 2 + 1);
            var view = new GridView();
            var grid = new GridControl { MainView = view };
            view.Columns.AddTimeEdit("Start");
            view.Columns.AddLookupEdit(typeof(Customer), Customers);
            grid.AutoWidth();
            // These helpers chain because each returns the grid.
            grid.FullRowSelect().Multiselect(true, false).NoEdit();
            grid.DataSource = table;
            var form = Host(grid);
            try
            {
                var g = Inner(grid);
                // The time column formats 08:30 as hours and minutes only.
                Assert.Equal("08:30", g.Rows[0].Cells[0].FormattedValue);
                Assert.Equal("Bob", g.Rows[1].Cells[1].FormattedValue);
                g.ClearSelection();
                g.Rows[0].Selected = true;
                g.Rows[2].Selected = true;
                // A null field makes TraverseRows return the rows selected in the grid, in row
                // order.
                Assert.Equal(new[] { table.Rows[0], table.Rows[2] }, view.TraverseRows(null).Select(r => r.Row));
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void TraverseRowsWithoutGroupingReadsSelectedField()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Sel", typeof(int));
            table.Rows.Add("a", 1);
            table.Rows.Add("b", 2);
            table.Rows.Add("c", 1);
            var view = new GridView();
            var grid = new GridControl { MainView = view, DataSource = table };
            // Rows are picked by the value 1 in "Sel": "a" (1) and "c" (1) are kept, while "b" (2)
            // is not.
            var infos = view.TraverseRows("Sel");
            Assert.Equal(new[] { table.Rows[0], table.Rows[2] }, infos.Select(i => i.Row));
            Assert.IsType<DataRowView>(infos[0].RowObject);
            // Without grouping, GroupRows is null.
            Assert.Null(infos[0].GroupRows);

            var records = new[] { new ViewRecord(), new ViewRecord() };
            records[1]["Sel"] = 1;
            grid.DataSource = records;
            infos = view.TraverseRows("Sel");
            // For ViewRecord sources, the record is returned in ViewRecord and Row stays null; the
            // record without a value is skipped.
            Assert.Same(records[1], Assert.Single(infos).ViewRecord);
            Assert.Null(infos[0].Row);

            grid.DataSource = Customers;
            // With Customers and "Id", only the customer whose Id is 1 is returned, as RowObject.
            Assert.Same(Customers[0], Assert.Single(view.TraverseRows("Id")).RowObject);
        }

        [Fact]
        public void TraverseRowsWithGroupingListsEachRowOnceWithItsGroups()
        {
            var table = new DataTable();
            table.Columns.Add("Region");
            table.Columns.Add("City");
            table.Columns.Add("Sel", typeof(int));
            table.Rows.Add("South", "Rome", 1);
            table.Rows.Add("North", "Oslo", 1);
            // The second Oslo row has Sel 0, so Oslo must appear once.
            table.Rows.Add("North", "Oslo", 0);
            table.Rows.Add("North", "Bergen", 1);
            var view = new GridView();
            new GridControl { MainView = view, DataSource = table };
            view.Columns["Region"].Group();
            view.Columns["City"].Group();

            var infos = view.TraverseRows("Sel");
            Assert.Equal(new[] { "Bergen", "Oslo", "Rome" }, infos.Select(i => (string)i.Row["City"]).OrderBy(s => s));
            var oslo = infos.Single(i => (string)i.Row["City"] == "Oslo");
            // GroupRows run from the outermost group inward, and their DisplayText matches the
            // view's group row text.
            Assert.Equal(new[] { "Region: North", "City: Oslo" }, oslo.GroupRows.Select(g => g.DisplayText));
            Assert.Equal(new[] { "Region: North", "City: Oslo" }, oslo.GroupRows.Select(g => view.GetGroupRowDisplayText(g.RowHandle)));
        }

        [Fact]
        public void ColumnWidthsAreRestoredByFieldOrColumnName()
        {
            var view = new GridView();
            var grid = new GridControl { MainView = view };
            view.Columns.AddVisible("Name").Width = 100;
            // An unbound column with no field name is keyed by its Name.
            view.Columns.Add(new GridColumn { Name = "colCalc", UnboundType = UnboundColumnType.String, Width = 40 });
            var widths = grid.GetColumnWidths();
            Assert.Equal(new Dictionary<string, int> { { "Name", 100 }, { "colCalc", 40 } }, widths);

            view.Columns[0].Width = 10;
            view.Columns[1].Width = 10;
            grid.SetColumnWidths(widths);
            Assert.Equal(new[] { 100, 40 }, view.Columns.Select(c => c.Width));
            // "COLCALC" still matches colCalc, so case is ignored; "colName" matches by column
            // name, and "Missing" is ignored.
            grid.SetColumnWidths(new Dictionary<string, int> { { "COLCALC", 70 }, { "colName", 80 }, { "Missing", 5 } });
            Assert.Equal(new[] { 80, 70 }, view.Columns.Select(c => c.Width));
        }

        [Fact]
        public void DeleteRowsRemovesOnlyAfterYesAndOnlyFromAList()
        {
            var list = Customers.ToList();
            var view = new GridView();
            var grid = new GridControl { MainView = view, DataSource = list };
            var form = Host(grid);
            try
            {
                grid.Multiselect(true, false);
                var g = Inner(grid);
                g.ClearSelection();
                g.Rows[1].Selected = true;
                Ui.OnMessageBox("No");
                // Answering No leaves the list unchanged.
                grid.DeleteRows();
                Assert.Equal(2, list.Count);
                Ui.OnMessageBox("Yes");
                grid.DeleteRows();
                // After Yes, only the selected second customer is removed.
                Assert.Equal(new[] { Customers[0] }, list);

                var table = new DataTable();
                table.Columns.Add("Name");
                table.Rows.Add("x");
                grid.DataSource = table;
                Inner(grid).Rows[0].Selected = true;
                Ui.OnMessageBox("Yes");
                grid.DeleteRows();
                // A DataTable source keeps its row even after Yes.
                Assert.Equal(1, table.Rows.Count);
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void AddLookupEditDetectsValueAndDisplayMembers()
        {
            var columns = new GridView().Columns;
            var c1 = columns.AddLookupEdit(typeof(Lookup1));
            var l1 = (RepositoryItemLookUpEdit)c1.ColumnEdit;
            // The column's field name is <TypeName>!Key and its caption is the type name.
            Assert.Equal("Lookup1!Key", c1.FieldName);
            Assert.Equal("Lookup1", c1.Caption);
            // Oid is chosen as the value over Guid, and Name as the display field; the popup then
            // lists only Name.
            Assert.Equal("Oid", l1.ValueMember);
            Assert.Equal("Name", l1.DisplayMember);
            Assert.Equal(new[] { "Name" }, l1.Columns.Select(c => c.FieldName));

            var l2 = (RepositoryItemLookUpEdit)columns.AddLookupEdit(typeof(Lookup2), colNames: new[] { "Id", "Name" }).ColumnEdit;
            Assert.Equal("Id", l2.ValueMember);
            // DisplayName is preferred over Name for display, and colNames sets the popup columns.
            Assert.Equal("DisplayName", l2.DisplayMember);
            Assert.Equal(new[] { "Id", "Name" }, l2.Columns.Select(c => c.FieldName));

            var l3 = (RepositoryItemLookUpEdit)columns.AddLookupEdit(typeof(Lookup3)).ColumnEdit;
            Assert.Equal("Guid", l3.ValueMember);
            // A type with only Guid and Text gets Guid as the value and no display member or popup
            // columns.
            Assert.Null(l3.DisplayMember);
            Assert.Empty(l3.Columns);

            var l4 = (RepositoryItemLookUpEdit)columns.AddLookupEdit(typeof(Lookup4), displayMember: "Code", valueMember: "Code").ColumnEdit;
            Assert.Equal("Code", l4.ValueMember);
            // Lookup4 exposes no member AddLookupEdit can detect, so without explicit members the
            // call throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => columns.AddLookupEdit(typeof(Lookup4)));
        }
    }
}
