using System;
using System.Windows.Forms;

namespace Belveza.Forms {
    /// <summary>
    /// Rich text input box: the multi-line box with a RichTextBox in place of its memo editor;
    /// InputText goes in and comes out as RTF.
    /// </summary>
    public class RichInputBox : InputBox {
        private RichTextBox txtInput = new RichTextBox();

        public RichInputBox() {
            DialogTools.ReplaceControl(m_input, txtInput).Dispose();
            m_input = txtInput;
            this.Name = "RichInputBox";
        }

        /// <summary>
        /// Text that is not RTF is taken as plain text.
        /// </summary>
        public override string InputText {
            get { return txtInput.Rtf; }
            set {
                if (value != null && value.StartsWith(@"{\rtf")) txtInput.Rtf = value;
                else txtInput.Text = value;
            }
        }
    }
}
