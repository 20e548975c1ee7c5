using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Belveza.Forms {
    /// <summary>
    /// Base of the input boxes. Subclasses create the editor and the prompt label and hand them
    /// over through m_input and m_prompt.
    /// </summary>
    public class InputBoxBase : XtraForm {
        protected Control m_input = null;
        protected Control m_prompt = null;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string InputText {
            get { return m_input.Text; }
            set { m_input.Text = value; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string PromptText {
            get { return m_prompt.Text; }
            set { m_prompt.Text = value; }
        }
        /// <summary>
        /// Null keeps the editor's own font.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Font InputFont {
            get { return m_input.Font; }
            set { if (value != null) m_input.Font = value; }
        }
    }
}
