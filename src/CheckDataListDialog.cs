/*
 * Dialog derived from ModalDialog that lists data in a DevExpress grid and lets the user tick rows
 * with the view's check-box row selection; GetCheckedRows returns the data objects of the ticked
 * rows. By default the built-in gridControl1 and gridView1 are used, but DataGridControlPrototype
 * can swap in a control holding its own grid, after which every member works on that hooked grid
 * instead. DataSource and MultiSelect act on the hooked view at the moment they are set, so the
 * prototype must be set before them, and the constructor's MultiSelect applies only to gridView1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace Belveza.Forms {
    public class CheckDataListDialog : ModalDialog {
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private Button button1;

        private string m_checkColumnName = null;
        private Dictionary<object, bool> m_checkedMap = new Dictionary<object, bool>();

        /// <summary>
        /// The grid and view that every other member works through; they start as the built-in ones
        /// and change only in DataGridControlPrototype.
        /// </summary>
        private GridControl m_hookedGridControl = null;
        private GridView m_hookedGridView = null;
        private Type m_gridControlProtoType = null;

        private System.ComponentModel.IContainer components = null;

        public CheckDataListDialog() {
            this.InitializeComponent();
            m_hookedGridControl = this.gridControl1;
            m_hookedGridView = this.gridView1;
            this.MultiSelect = true;
        }
        
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            // Attaching in OnShown rather than in the constructor lets it reach a prototype grid
            // that was set after construction.
            DialogTools.AttachGridControlContextMenu(m_hookedGridControl);            
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]               
        public string CheckColumnName {
            get { return m_checkColumnName; }
            set { m_checkColumnName = value; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DataCaption {
            get { return gcMain.Text; }
            set { gcMain.Text = value; }
        }        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Type DataGridControlPrototype {
            get { return m_gridControlProtoType; }
            set {
                m_gridControlProtoType = value;
                if (value != null) {
                    this.gridControl1.Visible = false;
                    // The type needs a public parameterless constructor and must derive from
                    // Control, or the cast throws. Only direct children are searched and the first
                    // GridControl wins; if none is found, the hidden gridControl1 stays hooked.
                    // That grid's FocusedView must be a GridView, or the cast throws.
                    Control proto = (Control)Activator.CreateInstance(value);
                    foreach (Control c in proto.Controls) {
                        if (c is GridControl) {
                            m_hookedGridControl = (GridControl)c;
                            m_hookedGridView = (GridView)m_hookedGridControl.FocusedView;
                            break;
                        }
                    }
                    proto.Dock = DockStyle.Fill;
                    this.gcMain.Controls.Add(proto);                    
                }
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DataSource {
            get { return m_hookedGridControl.DataSource; }
            set {
                m_hookedGridControl.DataSource = value;
                if (value != null) {
                    // Columns are locked only for the built-in grid, which keeps it read-only
                    // apart from selection; a prototype keeps its own column settings.
                    if (m_gridControlProtoType == null) {                        
                        foreach (GridColumn gc in m_hookedGridView.Columns) {
                            gc.OptionsColumn.AllowEdit = false;
                            gc.OptionsColumn.TabStop = false;
                        }
                    }
                }
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DevExpress.XtraGrid.Views.Grid.GridView HookedGridView {
            get { return m_hookedGridView; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool MultiSelect {
            // Returns false while no view is hooked; the setter also forces check-box row
            // selection mode, even when multi-select is turned off.
            get { return m_hookedGridView != null ? m_hookedGridView.OptionsSelection.MultiSelect : false; }
            set {
                if (m_hookedGridView != null) {
                    m_hookedGridView.OptionsSelection.MultiSelect = value;
                    m_hookedGridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CheckBoxRowSelect;
                }
            }
        }
        private void m_hookedGridView_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e) {
            object row = e.Row;
            if (e.IsGetData) {
                if (m_checkedMap.ContainsKey(row) && m_checkedMap[row])
                    e.Value = true;
                else
                    e.Value = false;
            } else if (e.IsSetData) {
                if (m_checkedMap.ContainsKey(row))
                    m_checkedMap[row] = (bool)e.Value;
                else
                    m_checkedMap.Add(row, (bool)e.Value);
            }
        }
        public object[] GetCheckedRows() {
            List<object> cr = new List<object>();
            // GetSelectedRows gives the view's row handles, which in check-box selection mode are
            // the ticked rows; GetRow turns each handle back into the bound data object.
            foreach (int i in HookedGridView.GetSelectedRows()) {
                cr.Add(this.HookedGridView.GetRow(i));
            }
            return cr.ToArray();
        }

       
        private void button1_Click(object sender, EventArgs e) {
            gridControl1.ExportToXlsx(@"c:\temp\export.xlsx");
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            gridControl1 = new DevExpress.XtraGrid.GridControl();
            gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            button1 = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.gcMain)).BeginInit();
            this.gcMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // gcMain
            // 
            this.gcMain.Controls.Add(this.button1);
            this.gcMain.Controls.Add(this.gridControl1);
            this.gcMain.Padding = new System.Windows.Forms.Padding(3);
            this.gcMain.Size = new System.Drawing.Size(470, 314);
            // 
            // gridControl1
            // 
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.Location = new System.Drawing.Point(5, 24);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size(460, 285);
            this.gridControl1.TabIndex = 0;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(55, 263);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Export Excel";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // CheckDataListDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(582, 324);
            this.Name = "CheckDataListDialog";
            this.ShowInTaskbar = false;
            this.Text = "Check data list dialog";
            ((System.ComponentModel.ISupportInitialize)(this.gcMain)).EndInit();
            this.gcMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
