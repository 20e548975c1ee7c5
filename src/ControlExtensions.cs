/*
 * Extension helpers for WinForms and DevExpress controls: they wire file dialogs to a ButtonEdit's
 * ellipsis button, place a control to the right of a sibling or centre it vertically in its
 * parent, and flatten tree and control hierarchies. Both collectors recurse depth-first and pass
 * one shared list down, so every level appends to the same result. GetTextEditorControls takes its
 * set of types from GetTextEditorTypes.
 */
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Belveza.Forms {
    public static class ControlExtensions {
        /// <summary>
        /// Each call attaches another handler, so calling it twice on the same editor opens the
        /// dialog twice per click. Other button kinds are ignored. The filter entries are joined
        /// with "|", so {"Text|*.txt", "All|*.*"} becomes "Text|*.txt|All|*.*".
        /// </summary>
        public static void AddOpenFilePicker(this DevExpress.XtraEditors.ButtonEdit be, string[] filters = null) {
            be.ButtonClick += delegate (object o, ButtonPressedEventArgs e) {
                if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis) {
                    using (OpenFileDialog ofd = new OpenFileDialog()) {
                        if (filters != null) ofd.Filter = string.Join("|", filters);
                        if (ofd.ShowDialog() == DialogResult.OK) {
                            be.Text = ofd.FileName;
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Works like the open picker but shows a save dialog. Cancelling leaves the text
        /// unchanged.
        /// </summary>
        public static void AddSaveFilePicker(this DevExpress.XtraEditors.ButtonEdit be, string[] filters = null) {
            be.ButtonClick += delegate (object o, ButtonPressedEventArgs e) {
                if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis) {
                    using (SaveFileDialog ofd = new SaveFileDialog()) {
                        if (filters != null) ofd.Filter = string.Join("|", filters);
                        if (ofd.ShowDialog() == DialogResult.OK) {
                            be.Text = ofd.FileName;
                        }
                    }
                }
            };
        }

        /// <summary>
        /// With an offset control at Left 20 and Width 100, ctl lands at Left 130 (10 + 20 + 100).
        /// Without one, it lands at Left 10. An unparented ctl is first added to parentControl, or
        /// else to the offset control's parent. Returns ctl so calls can be chained.
        /// </summary>
        public static Control AdjustControlRight(this Control ctl, Control offsetControl = null, Control parentControl = null) {
            int offset = 10;
            if (ctl.Parent == null) {
                if (offsetControl == null && parentControl == null)
                    throw new ArgumentNullException("offsetControl and parentControl are both null");
                if (parentControl == null) {
                    parentControl = offsetControl.Parent;
                }

                parentControl.Controls.Add(ctl);
            }

            if (offsetControl != null) {
                offset += (offsetControl.Left + offsetControl.Width);
            }
            ctl.Left = offset;
            return ctl;
        }


        public static Control AdjustControlVertical(this Control ctl) {
            if (ctl.Parent != null) {
                int ctlHeight = ctl.Height;
                int parentHeight = ctl.Parent.Height;
                // Integer division rounds down: a parent of 50 and a control of 21 give a Top of
                // 14. A control taller than its parent is kept at 0.
                int newTop = (parentHeight - ctlHeight) / 2;
                if (newTop < 0)
                    newTop = 0;
                ctl.Top = newTop;
            }
            return ctl;
        }

        /// <summary>
        /// Nodes are listed in pre-order, each before its children. Only the outermost call's array
        /// is used, and the recursive calls' arrays are discarded.
        /// </summary>
        public static TreeNode[] GetAllTreeNodes(this TreeView tv, TreeNodeCollection parentColl = null, List<TreeNode> nodeList = null) {
            if (nodeList == null) nodeList = new List<TreeNode>();
            if (parentColl == null) parentColl = tv.Nodes;

            foreach (TreeNode tn in parentColl) {
                nodeList.Add(tn);
                if (tn.Nodes.Count > 0) {
                    GetAllTreeNodes(tv, tn.Nodes, nodeList);
                }
            }
            return nodeList.ToArray();
        }

        public static Type[] GetTextEditorTypes(bool onlyDevExpress = false) {
            List<Type> types = new List<Type>();

            if (!onlyDevExpress) {
                types.Add(typeof(TextBox));
            }
            types.Add(typeof(DevExpress.XtraEditors.TextEdit));
            types.Add(typeof(DevExpress.XtraEditors.ButtonEdit));
            return types.ToArray();
        }

        public static Control[] GetTextEditorControls(this Control parentControl, bool traverse = true, List<Control> editorInstances = null) {
            List<Type> types = new List<Type>(GetTextEditorTypes());

            if (editorInstances == null)
                editorInstances = new List<Control>();

            foreach (Control c in parentControl.Controls) {
                // Matches exact runtime types only, so subclasses of the listed editors are
                // skipped. TextBox is always included because the types are fetched with the
                // default flag.
                if (types.Contains(c.GetType())) {
                    editorInstances.Add(c);
                }

                // With traverse false, only direct children are checked.
                if (c.Controls.Count > 0 & traverse) {
                    GetTextEditorControls(c, traverse, editorInstances);
                }
            }

            return editorInstances.ToArray();
        }
    }
}
