/*
 * Lays out a fixed-border option form: the prompt group fills the space above a bottom strip,
 * whose right-docked inner panel keeps OK and Cancel at the bottom right. Setting DataSource calls
 * the virtual OnDataSourceChanged, where subclasses read the rows through GetDataRows and the
 * stored member names to fill the group. CreateRadioButtonDialog builds a ready dialog from plain
 * strings.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Belveza.Forms {
    /// <summary>
    /// Base of the dialogs that offer one option box per data row inside groupControl1. Subclasses
    /// build the boxes in OnDataSourceChanged.
    /// </summary>
    public class OptionDialog : XtraForm {
        protected GroupControl groupControl1;
        protected PanelControl panelButtons;
        protected PanelControl panelButtons2;
        protected SimpleButton cmdOK;
        protected SimpleButton cmdCancel;

        protected object m_dataSource = null;
        protected string m_displayMember = null;
        protected string m_valueMember = null;

        public OptionDialog() {
            InitializeComponent();
        }

        /// <summary>
        /// Creates a dialog with one radio button per option; the row values are the option
        /// indexes.
        /// </summary>
        public static RadioButtonDialog CreateRadioButtonDialog(string[] options, string caption, string prompt) {
            // For options {"Yes", "No"} the table holds rows (0, "Yes") and (1, "No"); an empty
            // array gives an empty table and no buttons.
            DataTable dt = new DataTable();
            dt.Columns.Add("Index", typeof(int));
            dt.Columns.Add("Text", typeof(string));
            for (int i = 0; i < options.Length; i++) dt.Rows.Add(i, options[i]);
            RadioButtonDialog dialog = new RadioButtonDialog();
            dialog.Text = caption;
            dialog.PromptText = prompt;
            // The member names must be set before DataSource, because that setter at once calls
            // OnDataSourceChanged, which in RadioButtonDialog reads the display column name to
            // label each button.
            dialog.DisplayMember = "Text";
            dialog.ValueMember = "Index";
            dialog.DataSource = dt;
            return dialog;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DataSource {
            get { return m_dataSource; }
            // Each assignment runs OnDataSourceChanged again, even when it assigns the same object
            // or null.
            set {
                m_dataSource = value;
                OnDataSourceChanged();
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DisplayMember {
            get { return m_displayMember; }
            set { m_displayMember = value; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ValueMember {
            get { return m_valueMember; }
            set { m_valueMember = value; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string PromptText {
            get { return groupControl1.Text; }
            set { groupControl1.Text = value; }
        }

        protected virtual void OnDataSourceChanged() { }

        /// <summary>
        /// The data source as rows: a DataRow[] as it is, a DataTable's rows; null for anything
        /// else.
        /// </summary>
        protected DataRow[] GetDataRows() {
            // A DataRow[] comes back as the same array. A DataTable gives a new array on each
            // call, but that array holds the same DataRow objects, so a row compared by reference,
            // as Array.IndexOf does, still matches between calls.
            if (m_dataSource is DataRow[]) return (DataRow[])m_dataSource;
            if (m_dataSource is DataTable) {
                DataTable dt = (DataTable)m_dataSource;
                DataRow[] rows = new DataRow[dt.Rows.Count];
                dt.Rows.CopyTo(rows, 0);
                return rows;
            }
            return null;
        }

        private void InitializeComponent() {
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.panelButtons = new DevExpress.XtraEditors.PanelControl();
            this.panelButtons2 = new DevExpress.XtraEditors.PanelControl();
            this.cmdOK = new DevExpress.XtraEditors.SimpleButton();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).BeginInit();
            this.panelButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons2)).BeginInit();
            this.panelButtons2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupControl1
            // 
            this.groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Padding = new System.Windows.Forms.Padding(5);
            this.groupControl1.TabIndex = 0;
            // 
            // panelButtons
            // 
            this.panelButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelButtons.Controls.Add(this.panelButtons2);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(304, 40);
            this.panelButtons.TabIndex = 1;
            // 
            // panelButtons2
            // 
            this.panelButtons2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelButtons2.Controls.Add(this.cmdOK);
            this.panelButtons2.Controls.Add(this.cmdCancel);
            this.panelButtons2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelButtons2.Name = "panelButtons2";
            this.panelButtons2.Size = new System.Drawing.Size(170, 40);
            this.panelButtons2.TabIndex = 0;
            // 
            // cmdOK
            // 
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(6, 8);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 0;
            this.cmdOK.Text = "OK";
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(87, 8);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "Cancel";
            // 
            // OptionDialog
            // 
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(304, 241);
            this.Controls.Add(this.groupControl1);
            this.Controls.Add(this.panelButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options";
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).EndInit();
            this.panelButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons2)).EndInit();
            this.panelButtons2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
