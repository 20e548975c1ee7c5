/*
 * Shows a fixed-size about box with the running assembly's version, the last write date of its
 * file, a clickable homepage link and a sortable grid of the assemblies loaded in the current
 * application domain. The constructor fills the labels and binds the grid. The three grid columns
 * are unbound string columns with no backing property, so the grid view asks
 * gvAssemblies_CustomUnboundColumnData for every cell.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace Belveza.Forms {
    public class AboutDialog : DevExpress.XtraEditors.XtraForm {

        internal LabelControl lblDate;
        internal LabelControl Label2;
        internal LabelControl lblVersion;
        internal LabelControl Label1;
        internal System.Windows.Forms.Panel Panel1;
        internal LabelControl lblHomepage;
        internal System.Windows.Forms.LinkLabel txtHomepage;
        internal PictureBox picLogo;
        internal DevExpress.XtraEditors.SimpleButton cmdOK;
        internal PictureBox PictureBox1;
        private DevExpress.XtraGrid.GridControl gcAssemblies;
        private DevExpress.XtraGrid.Views.Grid.GridView gvAssemblies;
        private DevExpress.XtraGrid.Columns.GridColumn gcolName;
        private DevExpress.XtraGrid.Columns.GridColumn gcolPath;
        private DevExpress.XtraGrid.Columns.GridColumn gcolVersion;
        private System.ComponentModel.IContainer components = null;

        public AboutDialog() {
            InitializeComponent();
            lblVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // The date shown is the file's last write time on disk, not a value stored in the
            // assembly, so copying or touching the file changes it.
            lblDate.Text = File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).ToShortDateString();
            fillAssemblies();
        }
        private void txtHomepage_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            string name = ((System.Windows.Forms.LinkLabel)sender).Text;
            using (Process po = new Process()) {
                // With shell execute the label text is handed to the operating system, which opens
                // it with its default handler, such as a browser for a web address; the Process
                // object is disposed right after starting, without waiting.
                po.StartInfo.FileName = name;
                po.StartInfo.UseShellExecute = true;
                po.Start();
            }
        }
        private void fillAssemblies() {
            // Binds a snapshot array, so assemblies loaded after the dialog is built do not
            // appear.
            gcAssemblies.DataSource = AppDomain.CurrentDomain.GetAssemblies();
        }
        public static void ShowAbout() {
            using (AboutDialog frm = new AboutDialog()) {
                frm.ShowDialog();
            }
        }

        private void gvAssemblies_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e) {
            if (e.IsGetData) {
                Assembly asm = (Assembly)e.Row;
                try {
                    // Columns are matched by FieldName, not Name: gcolPath has FieldName
                    // "gcolLocation", so renaming either side empties the path column. Any
                    // exception while reading a value, for example Location on a dynamic assembly,
                    // is caught and leaves that cell empty.
                    if (e.Column.FieldName == "gcolName") e.Value = asm.GetName().Name;
                    else if (e.Column.FieldName == "gcolVersion") e.Value = asm.GetName().Version.ToString();
                    else if (e.Column.FieldName == "gcolLocation") e.Value = asm.Location;
                }catch(Exception) { }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// cmdOK is both AcceptButton and CancelButton, so Enter and Esc both close the dialog with
        /// DialogResult.OK.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutDialog));
            this.lblDate = new DevExpress.XtraEditors.LabelControl();
            this.Label2 = new DevExpress.XtraEditors.LabelControl();
            this.lblVersion = new DevExpress.XtraEditors.LabelControl();
            this.Label1 = new DevExpress.XtraEditors.LabelControl();
            this.Panel1 = new System.Windows.Forms.Panel();
            this.lblHomepage = new DevExpress.XtraEditors.LabelControl();
            this.txtHomepage = new System.Windows.Forms.LinkLabel();
            this.cmdOK = new DevExpress.XtraEditors.SimpleButton();
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.PictureBox1 = new System.Windows.Forms.PictureBox();
            this.gcAssemblies = new DevExpress.XtraGrid.GridControl();
            this.gvAssemblies = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcolName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcolVersion = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcolPath = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcAssemblies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvAssemblies)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDate
            // 
            this.lblDate.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("lblDate.Appearance.BackColor")));
            this.lblDate.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.lblDate, "lblDate");
            this.lblDate.Name = "lblDate";
            // 
            // Label2
            // 
            this.Label2.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("Label2.Appearance.BackColor")));
            this.Label2.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.Label2, "Label2");
            this.Label2.Name = "Label2";
            // 
            // lblVersion
            // 
            this.lblVersion.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("lblVersion.Appearance.BackColor")));
            this.lblVersion.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblVersion.Name = "lblVersion";
            // 
            // Label1
            // 
            this.Label1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("Label1.Appearance.BackColor")));
            this.Label1.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.Label1, "Label1");
            this.Label1.Name = "Label1";
            // 
            // Panel1
            // 
            this.Panel1.BackColor = System.Drawing.Color.White;
            this.Panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.Panel1, "Panel1");
            this.Panel1.Name = "Panel1";
            // 
            // lblHomepage
            // 
            this.lblHomepage.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("lblHomepage.Appearance.BackColor")));
            this.lblHomepage.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.lblHomepage, "lblHomepage");
            this.lblHomepage.Name = "lblHomepage";
            // 
            // txtHomepage
            // 
            resources.ApplyResources(this.txtHomepage, "txtHomepage");
            this.txtHomepage.BackColor = System.Drawing.Color.White;
            this.txtHomepage.Name = "txtHomepage";
            this.txtHomepage.TabStop = true;
            this.txtHomepage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.txtHomepage_LinkClicked);
            // 
            // cmdOK
            // 
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.cmdOK, "cmdOK");
            this.cmdOK.Name = "cmdOK";
            // 
            // picLogo
            // 
            this.picLogo.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.picLogo, "picLogo");
            this.picLogo.Name = "picLogo";
            this.picLogo.TabStop = false;
            // 
            // PictureBox1
            // 
            this.PictureBox1.BackColor = System.Drawing.Color.White;
            this.PictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.PictureBox1, "PictureBox1");
            this.PictureBox1.Name = "PictureBox1";
            this.PictureBox1.TabStop = false;
            // 
            // gcAssemblies
            // 
            resources.ApplyResources(this.gcAssemblies, "gcAssemblies");
            this.gcAssemblies.MainView = this.gvAssemblies;
            this.gcAssemblies.Name = "gcAssemblies";
            this.gcAssemblies.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvAssemblies});
            // 
            // gvAssemblies
            // 
            this.gvAssemblies.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcolName,
            this.gcolVersion,
            this.gcolPath});
            this.gvAssemblies.GridControl = this.gcAssemblies;
            this.gvAssemblies.Name = "gvAssemblies";
            this.gvAssemblies.OptionsBehavior.Editable = false;
            this.gvAssemblies.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvAssemblies.OptionsView.ShowGroupPanel = false;
            this.gvAssemblies.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gcolName, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.gvAssemblies.CustomUnboundColumnData += new CustomColumnDataEventHandler(this.gvAssemblies_CustomUnboundColumnData);
            // 
            // gcolName
            // 
            resources.ApplyResources(this.gcolName, "gcolName");
            this.gcolName.FieldName = "gcolName";
            this.gcolName.Name = "gcolName";
            this.gcolName.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // gcolVersion
            // 
            resources.ApplyResources(this.gcolVersion, "gcolVersion");
            this.gcolVersion.FieldName = "gcolVersion";
            this.gcolVersion.Name = "gcolVersion";
            this.gcolVersion.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // gcolPath
            // 
            resources.ApplyResources(this.gcolPath, "gcolPath");
            this.gcolPath.FieldName = "gcolLocation";
            this.gcolPath.Name = "gcolPath";
            this.gcolPath.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // AboutDialog
            // 
            this.AcceptButton = this.cmdOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdOK;
            this.Controls.Add(this.gcAssemblies);
            this.Controls.Add(this.lblDate);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.Panel1);
            this.Controls.Add(this.lblHomepage);
            this.Controls.Add(this.txtHomepage);
            this.Controls.Add(this.picLogo);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.PictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcAssemblies)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvAssemblies)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

}
