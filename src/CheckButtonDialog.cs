/*
 * Option dialog that shows one check box per data row and keeps the OK button enabled only while
 * at least one box is checked, unless empty selection is allowed. OnDataSourceChanged builds the
 * check boxes from GetDataRows and tags each with its DataRow. checkEdit_CheckedChanged writes a
 * box's state back into an optional "Checked" column and refreshes OK. SelectedValues reads or
 * sets the boxes by the value member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Belveza.Forms {
    public class CheckButtonDialog : OptionDialog {
        private bool m_allowEmptySelection = false;
        private System.ComponentModel.IContainer components = null;

        public CheckButtonDialog() {
            InitializeComponent();
        }
        protected override void OnDataSourceChanged() {
            DataRow[] rows = GetDataRows();
            if (rows != null) {
                foreach (DataRow dr in rows) {
                    CheckEdit ce = new CheckEdit();
                    ce.Tag = dr;
                    ce.Text = Convert.ToString(dr[m_displayMember]);
                    ce.Dock = DockStyle.Top;
                    if (dr.Table.Columns.Contains("Checked")) ce.Checked = (bool)dr["Checked"];
                    ce.CheckedChanged += new EventHandler(checkEdit_CheckedChanged);
                    groupControl1.Controls.Add(ce);
                    // Top-docked controls stack by z-order, and BringToFront puts each new box at
                    // index 0, so the boxes appear top to bottom in row order while the Controls
                    // collection holds them newest first.
                    ce.BringToFront();
                }
            }
            // A null sender skips the write-back and only recomputes the OK button for the state
            // just built.
            checkEdit_CheckedChanged(null, new EventArgs());
        }
        private void checkEdit_CheckedChanged(object sender, EventArgs e) {
            if (sender != null) {
                CheckEdit ce = (CheckEdit)sender;
                DataRow dr = (DataRow)((CheckEdit)sender).Tag;
                if (dr.Table.Columns.Contains("Checked")) dr["Checked"] = ce.Checked;
            }
            if (GetSelectedCount() > 0 || this.AllowEmptySelection) cmdOK.Enabled = true;
            else cmdOK.Enabled = false;
        }

        public bool AllowEmptySelection {
            get { return m_allowEmptySelection; }
            set {
                m_allowEmptySelection = value;
                checkEdit_CheckedChanged(null, new EventArgs());
            }
        }
        protected int GetSelectedCount() {
            int i = 0;
            foreach (Control c in groupControl1.Controls) {
                if (c is CheckEdit) {
                    CheckEdit ce = (CheckEdit)c;
                    if (ce.Checked) i++;
                }
            }
            return i;
        }
        public object[] SelectedValues {
            get {
                List<object> values = new List<object>();
                foreach (Control c in groupControl1.Controls) {
                    if (c is CheckEdit) {
                        CheckEdit ce = (CheckEdit)c;
                        DataRow dr = (DataRow)ce.Tag;
                        if (ce.Checked) values.Add(dr[m_valueMember]);
                    }
                }
                // Controls iterates newest first, so reversing restores row order: with rows A, B,
                // C and A and C checked, the values are collected as C, A and returned as A, C.
                values.Reverse();
                return values.ToArray();
            }
            set {
                foreach (Control c in groupControl1.Controls) {
                    if (c is CheckEdit) {
                        CheckEdit ce = (CheckEdit)c;
                        DataRow dr = (DataRow)ce.Tag;
                        bool found = false;
                        foreach (object o in value) {
                            // Matching uses object.Equals, so a boxed int never equals a boxed
                            // long of the same number; each assignment to Checked fires
                            // CheckedChanged, which updates the row and the OK button.
                            if (o.Equals(dr[m_valueMember])) {
                                found = true;
                                break;
                            }
                        }
                        ce.Checked = found;
                    }
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckButtonDialog));
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons2)).BeginInit();
            this.panelButtons2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelButtons2
            // 
            resources.ApplyResources(this.panelButtons2, "panelButtons2");
            // 
            // cmdOK
            // 
            resources.ApplyResources(this.cmdOK, "cmdOK");
            // 
            // cmdCancel
            // 
            resources.ApplyResources(this.cmdCancel, "cmdCancel");
            // 
            // groupControl1
            // 
            resources.ApplyResources(this.groupControl1, "groupControl1");
            this.groupControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("groupControl1.Appearance.BackColor")));
            this.groupControl1.Appearance.BackColor2 = ((System.Drawing.Color)(resources.GetObject("groupControl1.Appearance.BackColor2")));
            this.groupControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("groupControl1.Appearance.GradientMode")));
            this.groupControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("groupControl1.Appearance.Image")));
            this.groupControl1.Appearance.Options.UseBackColor = true;
            // 
            // panelButtons
            // 
            resources.ApplyResources(this.panelButtons, "panelButtons");
            // 
            // CheckButtonDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CheckButtonDialog";
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons2)).EndInit();
            this.panelButtons2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
