using System;
using System.Data;
using System.Windows.Forms;

namespace Belveza.Forms {
    /// <summary>
    /// Option dialog with one radio button per data row, in data order. OK stays disabled until a
    /// row is chosen.
    /// </summary>
    public class RadioButtonDialog : OptionDialog {
        public RadioButtonDialog() {
            cmdOK.Enabled = false;
        }
        protected override void OnDataSourceChanged() {
            DataRow[] rows = GetDataRows();
            if (rows != null) {
                foreach (DataRow dr in rows) {
                    RadioButton rb = new RadioButton();
                    rb.Tag = dr;
                    rb.Text = Convert.ToString(dr[m_displayMember]);
                    rb.Dock = DockStyle.Top;
                    rb.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
                    groupControl1.Controls.Add(rb);
                    // Top-docked controls stack from the back of the z-order, so bringing each
                    // new button to the front keeps data order from top to bottom.
                    rb.BringToFront();
                }
            }
            radioButton_CheckedChanged(null, new EventArgs());
        }
        private void radioButton_CheckedChanged(object sender, EventArgs e) {
            cmdOK.Enabled = SelectedOptionIndex != -1;
        }

        /// <summary>
        /// Index of the chosen row in the data source rows, -1 when none is chosen. Setting -1
        /// clears the choice.
        /// </summary>
        public int SelectedOptionIndex {
            get {
                DataRow[] rows = GetDataRows();
                if (rows == null) return -1;
                foreach (Control c in groupControl1.Controls) {
                    RadioButton rb = c as RadioButton;
                    if (rb != null && rb.Checked) return Array.IndexOf(rows, rb.Tag);
                }
                return -1;
            }
            set {
                DataRow[] rows = GetDataRows();
                foreach (Control c in groupControl1.Controls) {
                    RadioButton rb = c as RadioButton;
                    if (rb != null) rb.Checked = rows != null && value >= 0 && value < rows.Length && rb.Tag == rows[value];
                }
            }
        }
    }
}
