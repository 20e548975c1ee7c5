namespace Belveza.Forms
{
    partial class SystemInfoDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblBarcodeAPI = new System.Windows.Forms.Label();
            this.lvOfficeApps = new System.Windows.Forms.ListView();
            this.chOfficeApp = new System.Windows.Forms.ColumnHeader();
            this.chVersion = new System.Windows.Forms.ColumnHeader();
            this.components = new System.ComponentModel.Container();
            this.ilLVMain = new System.Windows.Forms.ImageList(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.lblEndPoint = new System.Windows.Forms.Label();
            this.panelTarget = new System.Windows.Forms.Panel();
            this.tsMain = new DevExpress.XtraTab.XtraTabControl();
            this.tpVersions = new DevExpress.XtraTab.XtraTabPage();
            this.lvVersions = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.tpOfficeApps = new DevExpress.XtraTab.XtraTabPage();
            this.tpEnvironmentVars = new DevExpress.XtraTab.XtraTabPage();
            this.lvEnvironmentVars = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            ((System.ComponentModel.ISupportInitialize)(this.tsMain)).BeginInit();
            this.tsMain.SuspendLayout();
            this.tpVersions.SuspendLayout();
            this.tpOfficeApps.SuspendLayout();
            this.tpEnvironmentVars.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(91, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Programmversion:";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(124, 19);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(14, 13);
            this.lblVersion.TabIndex = 1;
            this.lblVersion.Text = "#";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Barcode-API:";
            // 
            // lblBarcodeAPI
            // 
            this.lblBarcodeAPI.AutoSize = true;
            this.lblBarcodeAPI.Location = new System.Drawing.Point(124, 43);
            this.lblBarcodeAPI.Name = "lblBarcodeAPI";
            this.lblBarcodeAPI.Size = new System.Drawing.Size(14, 13);
            this.lblBarcodeAPI.TabIndex = 3;
            this.lblBarcodeAPI.Text = "#";
            // 
            // lvOfficeApps
            // 
            this.lvOfficeApps.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chOfficeApp,
            this.chVersion});
            this.lvOfficeApps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvOfficeApps.Location = new System.Drawing.Point(3, 3);
            this.lvOfficeApps.Name = "lvOfficeApps";
            this.lvOfficeApps.Size = new System.Drawing.Size(423, 359);
            this.lvOfficeApps.SmallImageList = this.ilLVMain;
            this.lvOfficeApps.TabIndex = 4;
            this.lvOfficeApps.UseCompatibleStateImageBehavior = false;
            this.lvOfficeApps.View = System.Windows.Forms.View.Details;
            // 
            // chOfficeApp
            // 
            this.chOfficeApp.Text = "Office-Applikation";
            this.chOfficeApp.Width = 238;
            // 
            // chVersion
            // 
            this.chVersion.Text = "Version";
            this.chVersion.Width = 145;
            // 
            // ilLVMain
            // 
            this.ilLVMain.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ilLVMain.ImageSize = new System.Drawing.Size(16, 16);
            this.ilLVMain.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(17, 472);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Endpunkt:";
            // 
            // lblEndPoint
            // 
            this.lblEndPoint.AutoSize = true;
            this.lblEndPoint.Location = new System.Drawing.Point(124, 472);
            this.lblEndPoint.Name = "lblEndPoint";
            this.lblEndPoint.Size = new System.Drawing.Size(14, 13);
            this.lblEndPoint.TabIndex = 6;
            this.lblEndPoint.Text = "#";
            // 
            // panelTarget
            // 
            this.panelTarget.Location = new System.Drawing.Point(373, 20);
            this.panelTarget.Name = "panelTarget";
            this.panelTarget.Size = new System.Drawing.Size(77, 45);
            this.panelTarget.TabIndex = 7;
            this.panelTarget.DoubleClick += new System.EventHandler(this.panelTarget_DoubleClick);
            // 
            // tsMain
            // 
            this.tsMain.Location = new System.Drawing.Point(15, 76);
            this.tsMain.Name = "tsMain";
            this.tsMain.SelectedTabPage = this.tpVersions;
            this.tsMain.Size = new System.Drawing.Size(435, 393);
            this.tsMain.TabIndex = 8;
            this.tsMain.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tpVersions,
            this.tpOfficeApps,
            this.tpEnvironmentVars});
            // 
            // tpVersions
            // 
            this.tpVersions.Controls.Add(this.lvVersions);
            this.tpVersions.Name = "tpVersions";
            this.tpVersions.Padding = new System.Windows.Forms.Padding(3);
            this.tpVersions.Size = new System.Drawing.Size(429, 365);
            this.tpVersions.Text = "Versionen";
            // 
            // lvVersions
            // 
            this.lvVersions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lvVersions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvVersions.Location = new System.Drawing.Point(3, 3);
            this.lvVersions.Name = "lvVersions";
            this.lvVersions.Size = new System.Drawing.Size(423, 359);
            this.lvVersions.SmallImageList = this.ilLVMain;
            this.lvVersions.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvVersions.TabIndex = 5;
            this.lvVersions.UseCompatibleStateImageBehavior = false;
            this.lvVersions.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Dateiname";
            this.columnHeader1.Width = 238;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Version";
            this.columnHeader2.Width = 145;
            // 
            // tpOfficeApps
            // 
            this.tpOfficeApps.Controls.Add(this.lvOfficeApps);
            this.tpOfficeApps.Name = "tpOfficeApps";
            this.tpOfficeApps.Padding = new System.Windows.Forms.Padding(3);
            this.tpOfficeApps.Size = new System.Drawing.Size(429, 365);
            this.tpOfficeApps.Text = "Office-Apps";
            // 
            // tpEnvironmentVars
            // 
            this.tpEnvironmentVars.Controls.Add(this.lvEnvironmentVars);
            this.tpEnvironmentVars.Name = "tpEnvironmentVars";
            this.tpEnvironmentVars.Padding = new System.Windows.Forms.Padding(3);
            this.tpEnvironmentVars.Size = new System.Drawing.Size(429, 365);
            this.tpEnvironmentVars.Text = "Umgebung";
            // 
            // lvEnvironmentVars
            // 
            this.lvEnvironmentVars.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4});
            this.lvEnvironmentVars.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvEnvironmentVars.Location = new System.Drawing.Point(3, 3);
            this.lvEnvironmentVars.Name = "lvEnvironmentVars";
            this.lvEnvironmentVars.Size = new System.Drawing.Size(423, 359);
            this.lvEnvironmentVars.SmallImageList = this.ilLVMain;
            this.lvEnvironmentVars.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvEnvironmentVars.TabIndex = 6;
            this.lvEnvironmentVars.UseCompatibleStateImageBehavior = false;
            this.lvEnvironmentVars.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Name";
            this.columnHeader3.Width = 145;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Wert";
            this.columnHeader4.Width = 259;
            // 
            // SystemInfoDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(466, 497);
            this.Controls.Add(this.tsMain);
            this.Controls.Add(this.panelTarget);
            this.Controls.Add(this.lblEndPoint);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblBarcodeAPI);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SystemInfoDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Systemzusammenfassung";
            this.Load += new System.EventHandler(this.FormSystemInfo_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tsMain)).EndInit();
            this.tsMain.ResumeLayout(false);
            this.tpVersions.ResumeLayout(false);
            this.tpOfficeApps.ResumeLayout(false);
            this.tpEnvironmentVars.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblBarcodeAPI;
        private System.Windows.Forms.ListView lvOfficeApps;
        private System.Windows.Forms.ColumnHeader chOfficeApp;
        private System.Windows.Forms.ColumnHeader chVersion;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblEndPoint;
        private System.Windows.Forms.ImageList ilLVMain;
        private System.Windows.Forms.Panel panelTarget;
        private DevExpress.XtraTab.XtraTabControl tsMain;
        private DevExpress.XtraTab.XtraTabPage tpOfficeApps;
        private DevExpress.XtraTab.XtraTabPage tpVersions;
        private System.Windows.Forms.ListView lvVersions;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private DevExpress.XtraTab.XtraTabPage tpEnvironmentVars;
        private System.Windows.Forms.ListView lvEnvironmentVars;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
    }
}
