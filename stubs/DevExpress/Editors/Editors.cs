// Stand-in for the DevExpress editors, their settings (Properties), editor buttons and mask
// settings (see README.md, Stand-ins). Each editor hosts the nearest Windows Forms control and
// keeps EditValue in step with it; EditValueChanged lets a Binding on "EditValue" write back.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Values flow through BaseEdit. Setting EditValue shows the value in the hosted control inside
    /// Quietly, so the control's change events do not echo it back as input. Typing into the hosted
    /// control reaches EditValue through SetUserValue. A change to a repository item's settings
    /// raises Changed, which calls ApplyProperties. Unlike the DevExpress editors, which draw
    /// themselves, these are built from standard Windows Forms controls, so their look and some of
    /// their behaviour differ.
    /// </summary>
    public enum ButtonPredefines { Glyph, Ellipsis, Combo, Plus, Delete, Redo }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum PopupFilterMode { Default, StartsWith, Contains }
    public enum BorderStyles { Default, NoBorder, Simple, Flat, Style3D }
    public enum PictureSizeMode { Clip, Stretch, Zoom, Squeeze }

    public class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }
        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public event EventHandler Click;
        internal void RaiseClick(object sender) { Click?.Invoke(sender, EventArgs.Empty); }

        internal string Glyph => Kind == ButtonPredefines.Ellipsis ? "..." : Kind == ButtonPredefines.Combo ? "v" : Kind == ButtonPredefines.Plus ? "+"
            : Kind == ButtonPredefines.Delete ? "x" : Kind == ButtonPredefines.Redo ? "R" : "i";
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        internal event Action Changed;
        protected override void InsertItem(int index, EditorButton item) { base.InsertItem(index, item); Changed?.Invoke(); }
        protected override void SetItem(int index, EditorButton item) { base.SetItem(index, item); Changed?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(); }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ComboBoxItemCollection : Collection<object>
    {
        internal event Action Changed;
        public void AddRange(ICollection items) { foreach (var o in items) Items.Add(o); Changed?.Invoke(); }
        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); Changed?.Invoke(); }
        protected override void SetItem(int index, object item) { base.SetItem(index, item); Changed?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(); }
    }

    /// <summary>Raised before an item's check state changes; Cancel keeps the old state.</summary>
    public class ItemCheckingEventArgs : CancelEventArgs
    {
        public ItemCheckingEventArgs(int index, CheckState newValue, CheckState oldValue) { Index = index; NewValue = newValue; OldValue = oldValue; }
        public int Index { get; }
        public CheckState NewValue { get; set; }
        public CheckState OldValue { get; }
    }
    public delegate void ItemCheckingEventHandler(object sender, ItemCheckingEventArgs e);
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }
    public enum AutoCompleteType { Default, None, Strong, Optimistic }

    /// <summary>The mask settings the designer writes; kept, input is not masked.</summary>
    public class MaskProperties
    {
        public MaskType MaskType { get; set; }
        public string EditMask { get; set; } = string.Empty;
        public AutoCompleteType AutoComplete { get; set; }
        public bool BeepOnError { get; set; }
        public bool IgnoreMaskBlank { get; set; } = true;
        public char PlaceHolder { get; set; } = '_';
        public bool SaveLiteral { get; set; } = true;
        public bool ShowPlaceHolders { get; set; } = true;
        public bool UseMaskAsDisplayFormat { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTextEdit : RepositoryItem
    {
        string m_prompt;
        char m_passwordChar;
        bool m_systemPassword;
        public MaskProperties Mask { get; } = new MaskProperties();
        public string NullValuePrompt { get => m_prompt; set { m_prompt = value; OnPropertiesChanged(); } }
        public bool NullValuePromptShowForEmptyValue { get; set; } = true;
        public char PasswordChar { get => m_passwordChar; set { m_passwordChar = value; OnPropertiesChanged(); } }
        public bool UseSystemPasswordChar { get => m_systemPassword; set { m_systemPassword = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        bool m_acceptsTab;
        public bool AcceptsTab { get => m_acceptsTab; set { m_acceptsTab = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        TextEditStyles m_style;
        public RepositoryItemButtonEdit() { Buttons.Changed += OnPropertiesChanged; }
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => m_style; set { m_style = value; OnPropertiesChanged(); } }
        public event ButtonPressedEventHandler ButtonPressed;
        internal void RaiseButtonPressed(object sender, ButtonPressedEventArgs e) { ButtonPressed?.Invoke(sender, e); }
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public RepositoryItemComboBox() { Items.Changed += OnPropertiesChanged; }
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    public class RepositoryItemMemoExEdit : RepositoryItemButtonEdit { }
    public class RepositoryItemDateEdit : RepositoryItem { }
    public class RepositoryItemCheckEdit : RepositoryItem { }
    public class RepositoryItemColorPickEdit : RepositoryItem { }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        PictureSizeMode m_sizeMode;
        public PictureSizeMode SizeMode { get => m_sizeMode; set { m_sizeMode = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        int m_min, m_max = 100;
        public int Minimum { get => m_min; set { m_min = value; OnPropertiesChanged(); } }
        public int Maximum { get => m_max; set { m_max = value; OnPropertiesChanged(); } }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>An editor: a value (EditValue) shown in a hosted Windows Forms control, and its settings.</summary>
    public abstract class BaseEdit : Control
    {
        object m_value;
        bool m_updating;

        protected BaseEdit(RepositoryItem properties)
        {
            Properties = properties;
            // Tab moves straight into the hosted control.
            SetStyle(ControlStyles.Selectable, false);
            properties.Changed += () => { if (!m_updating) ApplyProperties(); };
        }

        public RepositoryItem Properties { get; }
        public event EventHandler EditValueChanged;

        [Bindable(true)]
        public object EditValue
        {
            get => m_value;
            set
            {
                if (Equals(m_value, value)) return;
                m_value = value;
                Quietly(ShowValue);
                OnEditValueChanged();
            }
        }

        public bool ReadOnly { get => Properties.ReadOnly; set => Properties.ReadOnly = value; }

        protected virtual void OnEditValueChanged() { EditValueChanged?.Invoke(this, EventArgs.Empty); }

        /// <summary>Shows EditValue in the hosted control.</summary>
        protected abstract void ShowValue();
        /// <summary>Shows the settings in the hosted control.</summary>
        protected virtual void ApplyProperties() { }

        /// <summary>Takes a value entered in the hosted control.</summary>
        protected void SetUserValue(object value)
        {
            if (m_updating || Equals(m_value, value)) return;
            m_value = value;
            OnEditValueChanged();
        }

        /// <summary>Runs a change of the hosted control that must not be read back as input.</summary>
        protected void Quietly(Action action)
        {
            bool old = m_updating;
            m_updating = true;
            try { action(); } finally { m_updating = old; }
        }

        Control m_host;

        protected void Host(Control inner)
        {
            m_host = inner;
            inner.Dock = DockStyle.Fill;
            Controls.Add(inner);
            inner.BringToFront();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            m_host?.Focus();
        }
    }

    /// <summary>The text box inside a text editor: a type of its own, so it is not taken for a plain TextBox.</summary>
    class EditorTextBox : TextBox { }

    public class TextEdit : BaseEdit
    {
        readonly Label m_prompt = new Label { ForeColor = SystemColors.GrayText, AutoSize = false, Visible = false };

        public TextEdit() : this(new RepositoryItemTextEdit(), new EditorTextBox()) { }

        internal TextEdit(RepositoryItemTextEdit properties, Control inner) : base(properties)
        {
            Inner = inner;
            Host(inner);
            inner.TextChanged += (s, e) => { SetUserValue(InputValue()); UpdatePrompt(); OnTextChanged(EventArgs.Empty); };
            inner.GotFocus += (s, e) => UpdatePrompt();
            inner.LostFocus += (s, e) => UpdatePrompt();
            inner.Resize += (s, e) => UpdatePrompt();
            m_prompt.Click += (s, e) => inner.Focus();
            Controls.Add(m_prompt);
            m_prompt.BringToFront();
            ApplyProperties();
        }

        internal Control Inner { get; }
        internal void Restack() { Inner.BringToFront(); m_prompt.BringToFront(); }
        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;
        protected override Size DefaultSize => new Size(100, 20);

        public override string Text { get => Inner?.Text ?? base.Text; set { if (Inner != null) Inner.Text = value; else base.Text = value; } }

        protected virtual object InputValue() => Inner.Text;

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (Inner is TextBox box && !box.Multiline && Properties.AutoHeight) Height = box.PreferredHeight;
        }

        protected override void ShowValue() { Inner.Text = Convert.ToString(EditValue, CultureInfo.CurrentCulture); UpdatePrompt(); }

        protected override void ApplyProperties()
        {
            if (Inner is TextBox box)
            {
                var style = (Properties as RepositoryItemButtonEdit)?.TextEditStyle ?? TextEditStyles.Standard;
                box.ReadOnly = Properties.ReadOnly || style != TextEditStyles.Standard;
                box.UseSystemPasswordChar = Properties.UseSystemPasswordChar;
                box.PasswordChar = Properties.PasswordChar;
            }
            UpdatePrompt();
        }

        /// <summary>The grey prompt over an empty editor: NullValuePrompt, or NullText while there is no value.</summary>
        void UpdatePrompt()
        {
            if (Inner == null) return;
            string text = !string.IsNullOrEmpty(Properties.NullValuePrompt) && Properties.NullValuePromptShowForEmptyValue ? Properties.NullValuePrompt
                : EditValue == null || EditValue == DBNull.Value ? Properties.NullText : null;
            m_prompt.Visible = !string.IsNullOrEmpty(text) && Inner.Text.Length == 0 && !Inner.Focused && Inner is TextBox;
            m_prompt.Text = text;
            m_prompt.BackColor = Inner.BackColor;
            int h = Font.Height + 1, top = Inner is TextBox tb && tb.Multiline ? 3 : Math.Max(1, (Inner.Height - h) / 2);
            m_prompt.Bounds = new Rectangle(Inner.Left + 3, Inner.Top + top, Math.Max(1, Inner.Width - 6), h);
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() : base(new RepositoryItemMemoEdit(), new EditorTextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical }) { }
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
        protected override Size DefaultSize => new Size(100, 96);

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            if (Inner is TextBox box && Properties != null) box.AcceptsTab = Properties.AcceptsTab;
        }
    }

    /// <summary>An editor button: its caption is drawn centred, as a plain button drops text that does not fit.</summary>
    class GlyphButton : Button
    {
        public string Glyph { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Glyph, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }
    }

    /// <summary>A text editor with buttons at its right; one ellipsis button by default.</summary>
    public class ButtonEdit : TextEdit
    {
        readonly FlowLayoutPanel m_buttons = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty };

        public ButtonEdit() : this(new RepositoryItemButtonEdit(), new EditorTextBox())
        {
            Properties.Buttons.Add(new EditorButton(ButtonPredefines.Ellipsis));
        }

        internal ButtonEdit(RepositoryItemButtonEdit properties, Control inner) : base(properties, inner)
        {
            Controls.Add(m_buttons);
            Restack();
            ApplyProperties();
        }

        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;
        public event ButtonPressedEventHandler ButtonClick;

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            if (m_buttons == null) return;
            m_buttons.SuspendLayout();
            m_buttons.Controls.Clear();
            foreach (EditorButton eb in Properties.Buttons)
            {
                if (!eb.Visible) continue;
                var b = new GlyphButton { Glyph = eb.Glyph, Tag = eb, Width = 22, Height = Math.Max(18, Height), Margin = Padding.Empty, TabStop = false };
                b.Click += (s, e) => OnEditorButtonClick(eb);
                m_buttons.Controls.Add(b);
            }
            m_buttons.ResumeLayout();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (m_buttons != null) foreach (Control b in m_buttons.Controls) b.Height = Math.Max(18, Height);
        }

        /// <summary>
        /// All three notifications are raised together on a click here. In DevExpress,
        /// ButtonPressed comes when the button is pressed down, before the click that raises
        /// ButtonClick.
        /// </summary>
        protected virtual void OnEditorButtonClick(EditorButton button)
        {
            Properties.RaiseButtonPressed(this, new ButtonPressedEventArgs(button));
            button.RaiseClick(this);
            ButtonClick?.Invoke(this, new ButtonPressedEventArgs(button));
        }
    }

    /// <summary>A text editor whose combo button opens a larger multi-line editor.</summary>
    public class MemoExEdit : ButtonEdit
    {
        readonly EditorButton m_popupButton = new EditorButton(ButtonPredefines.Combo);

        public MemoExEdit() : base(new RepositoryItemMemoExEdit(), new EditorTextBox()) { Properties.Buttons.Add(m_popupButton); }
        public new RepositoryItemMemoExEdit Properties => (RepositoryItemMemoExEdit)base.Properties;

        protected override void OnEditorButtonClick(EditorButton button)
        {
            base.OnEditorButtonClick(button);
            if (button != m_popupButton || ReadOnly) return;
            // The larger editor is a modal form with OK and Cancel buttons here; in DevExpress it
            // is a drop-down window opened below the editor.
            using (var popup = new Form { FormBorderStyle = FormBorderStyle.SizableToolWindow, StartPosition = FormStartPosition.Manual, ShowInTaskbar = false, Text = Name })
            {
                var box = new TextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Text = Text };
                var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                bar.Controls.AddRange(new Control[] { cancel, ok });
                popup.Controls.Add(box);
                popup.Controls.Add(bar);
                box.BringToFront();
                popup.CancelButton = cancel;
                popup.Bounds = new Rectangle(PointToScreen(new Point(0, Height)), new Size(Math.Max(Width, 260), 200));
                if (popup.ShowDialog(FindForm()) == DialogResult.OK) EditValue = box.Text;
            }
        }
    }

    /// <summary>A drop-down list; with TextEditStyle HideTextEditor only listed items can be chosen.</summary>
    public class ComboBoxEdit : ButtonEdit
    {
        public ComboBoxEdit() : base(new RepositoryItemComboBox(), new ComboBox { IntegralHeight = false })
        {
            Combo.SelectedIndexChanged += (s, e) => SetUserValue(InputValue());
            Combo.DropDown += (s, e) =>
            {
                var args = new CancelEventArgs();
                QueryPopUp?.Invoke(this, args);
                if (args.Cancel) BeginInvoke(new Action(() => Combo.DroppedDown = false));
            };
        }

        ComboBox Combo => (ComboBox)Inner;
        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;
        public event CancelEventHandler QueryPopUp;

        protected override object InputValue()
        {
            int i = Combo.SelectedIndex;
            if (i >= 0 && Combo.GetItemText(Combo.Items[i]) == Combo.Text) return Combo.Items[i];
            return Combo.Text.Length == 0 ? null : Combo.Text;
        }

        protected override void ShowValue()
        {
            int i = EditValue == null ? -1 : Combo.Items.IndexOf(EditValue);
            Combo.SelectedIndex = i;
            if (i < 0 && Combo.DropDownStyle != ComboBoxStyle.DropDownList) Combo.Text = Convert.ToString(EditValue, CultureInfo.CurrentCulture);
        }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            if (!(Inner is ComboBox combo) || Properties?.Items == null) return;
            Quietly(() =>
            {
                // DisableTextEditor and HideTextEditor both become a plain drop-down list here. In
                // DevExpress, HideTextEditor hides the text area and leaves only the buttons
                // visible.
                combo.DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                combo.Enabled = !Properties.ReadOnly;
                combo.BeginUpdate();
                combo.Items.Clear();
                foreach (var o in Properties.Items) combo.Items.Add(o);
                combo.EndUpdate();
                ShowValue();
            });
        }
    }

    public class DateEdit : BaseEdit
    {
        readonly DateTimePicker m_picker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = " " };

        public DateEdit() : base(new RepositoryItemDateEdit())
        {
            Host(m_picker);
            m_picker.ValueChanged += (s, e) => { SetUserValue(m_picker.Value); ShowFormat(); };
            ApplyProperties();
        }

        public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)base.Properties;
        protected override Size DefaultSize => new Size(100, 20);

        void ShowFormat() { m_picker.CustomFormat = EditValue == null || EditValue == DBNull.Value ? " " : CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern; }

        protected override void ShowValue()
        {
            if (EditValue != null && EditValue != DBNull.Value)
            {
                var d = Convert.ToDateTime(EditValue, CultureInfo.CurrentCulture);
                if (d >= m_picker.MinDate && d <= m_picker.MaxDate) m_picker.Value = d;
            }
            ShowFormat();
        }

        protected override void ApplyProperties() { m_picker.Enabled = !Properties.ReadOnly; }
    }

    public class CheckEdit : BaseEdit
    {
        readonly CheckBox m_box = new CheckBox();

        public CheckEdit() : base(new RepositoryItemCheckEdit())
        {
            Host(m_box);
            Quietly(() => EditValue = false);
            m_box.CheckedChanged += (s, e) => { SetUserValue(m_box.Checked); CheckedChanged?.Invoke(this, e); };
            ApplyProperties();
        }

        public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)base.Properties;
        public event EventHandler CheckedChanged;
        public bool Checked { get => m_box.Checked; set => m_box.Checked = value; }
        public override string Text { get => m_box?.Text ?? base.Text; set { if (m_box != null) m_box.Text = value; else base.Text = value; } }
        protected override Size DefaultSize => new Size(75, 19);

        protected override void ShowValue() { m_box.Checked = EditValue != null && EditValue != DBNull.Value && Convert.ToBoolean(EditValue, CultureInfo.InvariantCulture); }
        protected override void ApplyProperties() { m_box.AutoCheck = !Properties.ReadOnly; }
    }

    /// <summary>Shows an Image value; a double-click loads one from a file.</summary>
    public class PictureEdit : BaseEdit
    {
        readonly PictureBox m_picture = new PictureBox();

        public PictureEdit() : base(new RepositoryItemPictureEdit())
        {
            Host(m_picture);
            m_picture.DoubleClick += (s, e) =>
            {
                if (ReadOnly) return;
                using (var ofd = new OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif|All files|*.*" })
                    if (ofd.ShowDialog(FindForm()) == DialogResult.OK) EditValue = Image.FromFile(ofd.FileName);
            };
            ApplyProperties();
        }

        public new RepositoryItemPictureEdit Properties => (RepositoryItemPictureEdit)base.Properties;
        protected override Size DefaultSize => new Size(100, 96);

        protected override void ShowValue() { m_picture.Image = EditValue as Image; }

        protected override void ApplyProperties()
        {
            var m = Properties.SizeMode;
            // Squeeze falls through to Zoom here, so an image smaller than the editor is enlarged
            // to fill it. In DevExpress, Squeeze shows a small image at its own size and shrinks
            // only an image that is too large.
            m_picture.SizeMode = m == PictureSizeMode.Stretch ? PictureBoxSizeMode.StretchImage : m == PictureSizeMode.Clip ? PictureBoxSizeMode.Normal : PictureBoxSizeMode.Zoom;
        }
    }

    /// <summary>Shows a Color value; the button picks one in a color dialog.</summary>
    public class ColorPickEdit : BaseEdit
    {
        readonly Label m_swatch = new Label { TextAlign = ContentAlignment.MiddleLeft, BorderStyle = BorderStyle.FixedSingle };
        readonly Button m_button = new GlyphButton { Glyph = "...", Dock = DockStyle.Right, Width = 22, TabStop = false };

        public ColorPickEdit() : base(new RepositoryItemColorPickEdit())
        {
            Host(m_swatch);
            Controls.Add(m_button);
            m_swatch.BringToFront();
            m_button.Click += (s, e) => Pick();
            m_swatch.DoubleClick += (s, e) => Pick();
            ShowValue();
        }

        public new RepositoryItemColorPickEdit Properties => (RepositoryItemColorPickEdit)base.Properties;
        Color Color => EditValue is Color c ? c : Color.Empty;
        protected override Size DefaultSize => new Size(100, 20);

        /// <summary>
        /// This stub opens the standard color dialog; DevExpress opens a drop-down color palette
        /// instead.
        /// </summary>
        void Pick()
        {
            if (ReadOnly) return;
            using (var dlg = new ColorDialog { Color = Color })
                if (dlg.ShowDialog(FindForm()) == DialogResult.OK) EditValue = dlg.Color;
        }

        protected override void ShowValue()
        {
            Color c = Color;
            m_swatch.BackColor = c.IsEmpty ? SystemColors.Window : c;
            m_swatch.ForeColor = c.GetBrightness() < 0.5 && !c.IsEmpty ? Color.White : Color.Black;
            m_swatch.Text = c.IsEmpty ? Properties.NullText : c.IsNamedColor ? c.Name : $"{c.R}, {c.G}, {c.B}";
        }
    }

    public class ProgressBarControl : BaseEdit
    {
        readonly ProgressBar m_bar = new ProgressBar();

        public ProgressBarControl() : base(new RepositoryItemProgressBar())
        {
            Host(m_bar);
            ApplyProperties();
        }

        public new RepositoryItemProgressBar Properties => (RepositoryItemProgressBar)base.Properties;
        protected override Size DefaultSize => new Size(100, 18);

        protected override void ShowValue()
        {
            int v = EditValue == null ? Properties.Minimum : Convert.ToInt32(EditValue, CultureInfo.InvariantCulture);
            m_bar.Value = Math.Max(m_bar.Minimum, Math.Min(m_bar.Maximum, v));
        }

        protected override void ApplyProperties()
        {
            m_bar.Minimum = Math.Min(Properties.Minimum, Properties.Maximum);
            m_bar.Maximum = Properties.Maximum;
            ShowValue();
        }
    }

    /// <summary>A list showing DataSource items by DisplayMember.</summary>
    public class ListBoxControl : ListBox { }

    /// <summary>A list of check boxes; ItemChecking comes before each change and can cancel it.</summary>
    public class CheckedListBoxControl : CheckedListBox
    {
        // Own binding context: the DataSource's items are there before the list is placed on a form.
        public CheckedListBoxControl() { CheckOnClick = true; BindingContext = new BindingContext(); }

        public event ItemCheckingEventHandler ItemChecking;

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            var e = new ItemCheckingEventArgs(ice.Index, ice.NewValue, ice.CurrentValue);
            ItemChecking?.Invoke(this, e);
            ice.NewValue = e.Cancel ? ice.CurrentValue : e.NewValue;
            base.OnItemCheck(ice);
        }
    }
}
