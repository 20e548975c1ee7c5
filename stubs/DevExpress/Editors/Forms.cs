// Stand-in for the DevExpress forms, simple controls, message box, dialogs and tab control
// (see README.md, Stand-ins): each is built on the nearest Windows Forms control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.Utils
{
    /// <summary>Look of a control as the designer code sets it; a value is used once its Options.UseXxx is set.</summary>
    public class AppearanceObject
    {
        Color m_backColor;
        int m_fontSizeDelta;
        FontStyle m_fontStyleDelta;

        public AppearanceObject() { Options = new AppearanceOptions(this); }

        internal event Action Changed;
        internal void OnChanged() { Changed?.Invoke(); }

        public AppearanceOptions Options { get; }
        public Color BackColor { get => m_backColor; set { m_backColor = value; OnChanged(); } }
        /// <summary>
        /// BackColor2 and GradientMode are only stored in this stub and never painted, while
        /// DevExpress fills a gradient from BackColor to BackColor2 in the given mode.
        /// </summary>
        public Color BackColor2 { get; set; }
        public int FontSizeDelta { get => m_fontSizeDelta; set { m_fontSizeDelta = value; OnChanged(); } }
        public FontStyle FontStyleDelta { get => m_fontStyleDelta; set { m_fontStyleDelta = value; OnChanged(); } }
        public LinearGradientMode GradientMode { get; set; }
        public Image Image { get; set; }

        /// <summary>Keeps the control's look in step with this appearance.</summary>
        internal void Attach(Control c)
        {
            Changed += () => ApplyTo(c);
            c.ParentChanged += (s, e) => ApplyTo(c);
        }

        void ApplyTo(Control c)
        {
            if (Options.UseBackColor && !BackColor.IsEmpty && (BackColor.A == 255 || !(c is Form)))
                c.BackColor = BackColor;
            if (Options.UseFont && (FontSizeDelta != 0 || FontStyleDelta != FontStyle.Regular))
            {
                Font f = c.Parent?.Font ?? Control.DefaultFont;
                c.Font = new Font(f.FontFamily, Math.Max(1f, f.Size + FontSizeDelta), f.Style | FontStyleDelta);
            }
        }
    }

    public class AppearanceOptions
    {
        readonly AppearanceObject m_owner;
        bool m_backColor, m_font;
        internal AppearanceOptions(AppearanceObject owner) { m_owner = owner; }
        public bool UseBackColor { get => m_backColor; set { m_backColor = value; m_owner.OnChanged(); } }
        public bool UseFont { get => m_font; set { m_font = value; m_owner.OnChanged(); } }
    }
}

namespace DevExpress.Utils.CommonDialogs.Internal
{
    public enum DialogResult { None, OK, Cancel, Abort, Retry, Ignore, Yes, No }
}

namespace DevExpress.Utils.CommonDialogs
{
    public interface IFileDialog : IDisposable
    {
        string FileName { get; set; }
        Internal.DialogResult ShowDialog();
    }
}

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
        public XtraForm() { Appearance.Attach(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class XtraUserControl : UserControl
    {
        public XtraUserControl() { Appearance.Attach(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; Appearance.Attach(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class SimpleButton : Button
    {
        public SimpleButton() { Appearance.Attach(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        BorderStyles m_border;

        public PanelControl() { Appearance.Attach(this); BorderStyle = BorderStyles.Default; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public new BorderStyles BorderStyle
        {
            get => m_border;
            set
            {
                m_border = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None
                    : value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A captioned frame (the caption is Text) that hosts child controls.</summary>
    public class GroupControl : GroupBox, ISupportInitialize
    {
        public GroupControl() { Appearance.Attach(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            => MessageBox.Show(text, caption, buttons, icon);
        /// <summary>
        /// allowHtmlText is ignored in this stub, so any tags in the text show as plain characters,
        /// unlike DevExpress, which formats them when it is DefaultBoolean.True.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, DefaultBoolean allowHtmlText)
            => MessageBox.Show(text, caption, buttons, icon);
    }

    public class XtraDialogArgs
    {
        public XtraDialogArgs(IWin32Window owner, Control content, string caption, DialogResult[] buttons, int defaultButtonIndex)
        {
            Owner = owner; Content = content; Caption = caption; Buttons = buttons; DefaultButtonIndex = defaultButtonIndex;
        }
        public IWin32Window Owner { get; set; }
        public Control Content { get; set; }
        public string Caption { get; set; }
        public DialogResult[] Buttons { get; set; }
        public int DefaultButtonIndex { get; set; }
    }

    /// <summary>A dialog showing any content above a row of buttons; returns the pressed one.</summary>
    public class XtraDialogForm : XtraForm
    {
        public XtraDialogForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public DialogResult ShowMessageBoxDialog(XtraDialogArgs args)
        {
            Text = args.Caption ?? string.Empty;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 38, Padding = new Padding(6) };
            // Button captions are the enum names here (OK, Cancel, Yes, No...), not the localized
            // captions DevExpress shows.
            var buttons = (args.Buttons ?? new[] { DialogResult.OK }).Select(r => new SimpleButton { Text = r.ToString(), DialogResult = r }).ToArray();
            // Right-to-left flow: add the last button first so they read in the given order.
            for (int i = buttons.Length - 1; i >= 0; i--) bar.Controls.Add(buttons[i]);
            if (args.DefaultButtonIndex >= 0 && args.DefaultButtonIndex < buttons.Length)
            {
                AcceptButton = buttons[args.DefaultButtonIndex];
                Shown += (s, e) => buttons[args.DefaultButtonIndex].Focus();
            }
            CancelButton = buttons.FirstOrDefault(b => b.DialogResult == DialogResult.Cancel) ?? buttons.FirstOrDefault(b => b.DialogResult == DialogResult.No);

            Control content = args.Content;
            Size size = content?.Size ?? new Size(300, 100);
            if (content != null)
            {
                MinimumSize = SizeFromClientSize(new Size(content.MinimumSize.Width, content.MinimumSize.Height + bar.Height));
                content.Dock = DockStyle.Fill;
                Controls.Add(content);
            }
            Controls.Add(bar);
            ClientSize = new Size(Math.Max(size.Width, buttons.Length * 88 + 12), size.Height + bar.Height);
            try
            {
                return ShowDialog(args.Owner);
            }
            finally
            {
                // The content belongs to the caller: don't dispose it with the dialog.
                if (content != null) Controls.Remove(content);
            }
        }
    }

    public abstract class XtraFileDialogBase : DevExpress.Utils.CommonDialogs.IFileDialog
    {
        readonly FileDialog m_dialog;
        protected XtraFileDialogBase(FileDialog dialog) { m_dialog = dialog; }
        public string FileName { get => m_dialog.FileName; set => m_dialog.FileName = value; }
        public DevExpress.Utils.CommonDialogs.Internal.DialogResult ShowDialog() => (DevExpress.Utils.CommonDialogs.Internal.DialogResult)m_dialog.ShowDialog();
        public void Dispose() { m_dialog.Dispose(); }
    }

    public class XtraOpenFileDialog : XtraFileDialogBase
    {
        public XtraOpenFileDialog() : base(new OpenFileDialog()) { }
    }

    public class XtraSaveFileDialog : XtraFileDialogBase
    {
        public XtraSaveFileDialog() : base(new SaveFileDialog()) { }
    }

    public class XtraFolderBrowserDialog : IDisposable
    {
        readonly FolderBrowserDialog m_dialog = new FolderBrowserDialog();
        public string SelectedPath { get => m_dialog.SelectedPath; set => m_dialog.SelectedPath = value; }
        public DialogResult ShowDialog() => m_dialog.ShowDialog();
        public void Dispose() { m_dialog.Dispose(); }
    }
}

namespace DevExpress.XtraTab
{
    public enum ClosePageButtonShowMode { Default, InActiveTabPageHeader, InAllTabPageHeaders, InTabControlHeader, InAllTabPagesAndTabControlHeader }

    public class XtraTabPage : TabPage
    {
        public DefaultBoolean ShowCloseButton { get; set; }
    }

    /// <summary>
    /// Tabs with a close glyph drawn in the header of each closable page; pressing it raises
    /// CloseButtonClick with that page.
    /// </summary>
    public class XtraTabControl : TabControl, ISupportInitialize
    {
        const int GlyphSize = 9;
        ClosePageButtonShowMode m_mode;

        public event EventHandler CloseButtonClick;

        public XtraTabPage SelectedTabPage { get => SelectedTab as XtraTabPage; set => SelectedTab = value; }

        public ClosePageButtonShowMode ClosePageButtonShowMode
        {
            get => m_mode;
            set
            {
                m_mode = value;
                // InTabControlHeader gives no close button in this stub, and
                // InAllTabPagesAndTabControlHeader gives only the page glyphs, unlike DevExpress,
                // which also shows a close button in the control's header for both.
                bool draw = value != ClosePageButtonShowMode.Default && value != ClosePageButtonShowMode.InTabControlHeader;
                DrawMode = draw ? TabDrawMode.OwnerDrawFixed : TabDrawMode.Normal;
                Padding = draw ? new Point(GlyphSize + 8, 3) : new Point(6, 3);
                Invalidate();
            }
        }

        public void BeginInit() { }
        public void EndInit() { }

        bool HasCloseGlyph(int index)
        {
            var page = TabPages[index] as XtraTabPage;
            if (DrawMode != TabDrawMode.OwnerDrawFixed || page == null || page.ShowCloseButton == DefaultBoolean.False) return false;
            return m_mode != ClosePageButtonShowMode.InActiveTabPageHeader || index == SelectedIndex;
        }

        Rectangle GlyphRect(int index)
        {
            Rectangle r = GetTabRect(index);
            return new Rectangle(r.Right - GlyphSize - 5, r.Top + (r.Height - GlyphSize) / 2, GlyphSize, GlyphSize);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            Rectangle r = GetTabRect(e.Index);
            bool glyph = HasCloseGlyph(e.Index);
            var textRect = new Rectangle(r.X + 2, r.Y, r.Width - (glyph ? GlyphSize + 8 : 4), r.Height);
            TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, textRect, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            if (glyph)
            {
                Rectangle g = GlyphRect(e.Index);
                using (var pen = new Pen(ForeColor, 1.6f))
                {
                    e.Graphics.DrawLine(pen, g.Left, g.Top, g.Right, g.Bottom);
                    e.Graphics.DrawLine(pen, g.Left, g.Bottom, g.Right, g.Top);
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left) return;
            for (int i = 0; i < TabCount; i++)
            {
                Rectangle g = GlyphRect(i);
                g.Inflate(3, 3);
                if (HasCloseGlyph(i) && g.Contains(e.Location))
                {
                    CloseButtonClick?.Invoke(this, new ViewInfo.ClosePageButtonEventArgs(TabPages[i]));
                    return;
                }
            }
        }
    }
}

namespace DevExpress.XtraTab.ViewInfo
{
    public class ClosePageButtonEventArgs : EventArgs
    {
        public ClosePageButtonEventArgs(object page) { Page = page; }
        public object Page { get; }
    }
}
