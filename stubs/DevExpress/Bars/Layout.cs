// Stand-in for DevExpress XtraLayout (see README.md, Stand-ins): a group stacks its labelled
// controls top to bottom with aligned labels; a tabbed group shows its groups as tab pages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraLayout
{
    /// <summary>
    /// Each group here is a Windows Forms panel that places its own children in a single column,
    /// giving each labelled item its preferred height and any other control 200 pixels, while one
    /// tab group or tall last item takes the rest; in DevExpress, a group is a layout element
    /// inside a LayoutControl, not a control itself, and items can also sit side by side.
    /// </summary>
    public class LayoutControlGroup : Panel
    {
        const int Gap = 4;

        public LayoutControlGroup() { AutoScroll = true; Padding = new Padding(Gap); }

        public LayoutControlItem AddItem(string text, Control control)
        {
            var item = new LayoutControlItem(control) { Text = text };
            Controls.Add(item);
            return item;
        }

        public TabbedControlGroup AddTabbedGroup()
        {
            var g = new TabbedControlGroup();
            Controls.Add(g);
            return g;
        }

        public void Clear() => Clear(false);

        public void Clear(bool disposeItems)
        {
            var old = Controls.Cast<Control>().ToList();
            Controls.Clear();
            if (disposeItems) old.ForEach(c => c.Dispose());
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (Parent is TabPage p) p.Text = Text;
        }

        // The tab group, or else a multi-line control at the end, takes the remaining height.
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            var kids = Controls.Cast<Control>().ToList();
            var items = kids.OfType<LayoutControlItem>().ToList();
            int labelWidth = items.Where(i => i.TextVisible && (i.TextLocation == Locations.Left || i.TextLocation == Locations.Right || i.TextLocation == Locations.Default))
                .Select(i => i.LabelWidth).DefaultIfEmpty(0).Max();
            var heights = kids.Select(c => c is LayoutControlItem i ? i.PreferredHeight : 200).ToArray();
            int fill = kids.FindIndex(c => c is TabbedControlGroup);
            if (fill < 0 && kids.LastOrDefault() is LayoutControlItem last && last.Tall) fill = kids.Count - 1;
            if (fill >= 0)
                heights[fill] = Math.Max(heights[fill], ClientSize.Height - Padding.Vertical - heights.Sum() + heights[fill] - Gap * (kids.Count - 1));
            var area = DisplayRectangle;
            int w = ClientSize.Width - Padding.Horizontal, y = area.Top + Padding.Top;
            for (int n = 0; n < kids.Count; n++)
            {
                kids[n].Bounds = new Rectangle(area.Left + Padding.Left, y, w, heights[n]);
                (kids[n] as LayoutControlItem)?.Arrange(labelWidth);
                y += heights[n] + Gap;
            }
            var min = new Size(0, y - area.Top);
            if (AutoScrollMinSize != min) AutoScrollMinSize = min;
        }

        protected override void OnControlAdded(ControlEventArgs e) { base.OnControlAdded(e); PerformLayout(); }
        protected override void OnResize(EventArgs e) { base.OnResize(e); PerformLayout(); }
    }

    /// <summary>A label (Text, placed by TextLocation) beside or above its control.</summary>
    public class LayoutControlItem : Control
    {
        readonly Label label = new Label { AutoSize = true };
        Locations location;
        bool textVisible = true;
        readonly int natural;

        public LayoutControlItem(Control control)
        {
            Control = control;
            natural = control.Height;
            Controls.Add(label);
            Controls.Add(control);
        }

        public Control Control { get; }
        public Locations TextLocation { get => location; set { location = value; Parent?.PerformLayout(); } }
        public bool TextVisible { get => textVisible; set { textVisible = value; label.Visible = value; Parent?.PerformLayout(); } }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); label.Text = Text; }

        internal int LabelWidth => label.PreferredWidth + 6;
        bool Vertical => location == Locations.Top || location == Locations.Bottom;
        internal bool Tall => natural > 40;
        internal int PreferredHeight => !textVisible ? natural : Vertical ? label.PreferredHeight + 2 + natural : Math.Max(natural, label.PreferredHeight);

        // Places label and control within this item's bounds.
        internal void Arrange(int labelWidth)
        {
            int lh = label.PreferredHeight, w = Width, h = Height;
            if (!textVisible) Control.Bounds = new Rectangle(0, 0, w, h);
            else if (location == Locations.Top) { label.Location = Point.Empty; Control.Bounds = new Rectangle(0, lh + 2, w, h - lh - 2); }
            else if (location == Locations.Bottom) { Control.Bounds = new Rectangle(0, 0, w, h - lh - 2); label.Location = new Point(0, h - lh); }
            else
            {
                int y = Math.Max(0, (Math.Min(natural, 24) - lh) / 2);
                bool right = location == Locations.Right;
                Control.Bounds = new Rectangle(right ? 0 : labelWidth, 0, Math.Max(20, w - labelWidth), h);
                label.Location = new Point(right ? w - labelWidth + 6 : 0, y);
            }
        }
    }

    public class TabbedControlGroup : Control
    {
        readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };

        public TabbedControlGroup()
        {
            Controls.Add(tabs);
            Height = 200;
        }

        /// <summary>
        /// This is a plain list, so adding a group to it creates no tab and does not show the
        /// group. In DevExpress, adding a group to TabPages shows it as a new page; here only
        /// AddTabPage does that.
        /// </summary>
        public List<LayoutControlGroup> TabPages { get; } = new List<LayoutControlGroup>();

        public LayoutControlGroup SelectedTabPage
        {
            get => tabs.SelectedTab?.Controls.OfType<LayoutControlGroup>().FirstOrDefault();
            set { if (value?.Parent is TabPage p) tabs.SelectedTab = p; }
        }

        public LayoutControlGroup AddTabPage()
        {
            var g = new LayoutControlGroup { Dock = DockStyle.Fill };
            var page = new TabPage();
            page.Controls.Add(g);
            tabs.TabPages.Add(page);
            TabPages.Add(g);
            return g;
        }
    }
}
