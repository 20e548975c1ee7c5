// Stand-in for DevExpress XtraBars (bar manager, bars, bar items, popup menu) and the SuperToolTip
// (see README.md, Stand-ins): bars are shown as a MenuStrip, StatusStrip or ToolStrips on the form.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.Utils
{
    public class ToolTipItem
    {
        public string Text { get; set; }
    }

    public class SuperToolTip
    {
        internal event Action Changed;
        public ToolTipItemCollection Items { get; }
        public SuperToolTip() { Items = new ToolTipItemCollection(this); }
        internal void OnChanged() => Changed?.Invoke();
        public override string ToString() => string.Join(Environment.NewLine, Items.Select(i => i.Text));
    }

    public class ToolTipItemCollection : Collection<ToolTipItem>
    {
        readonly SuperToolTip owner;
        internal ToolTipItemCollection(SuperToolTip owner) { this.owner = owner; }
        public ToolTipItem Add(string text) { var i = new ToolTipItem { Text = text }; Add(i); return i; }
        protected override void InsertItem(int index, ToolTipItem item) { base.InsertItem(index, item); owner.OnChanged(); }
    }
}

namespace DevExpress.XtraBars
{
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }

    [Flags]
    public enum BarCanDockStyle { None = 0, Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }

    public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public class BarItemImageOptions
    {
        internal event Action Changed;
        Image image;
        DevExpress.Utils.Svg.SvgImage svg;
        Size svgSize;
        public Image Image { get => image; set { image = value; Changed?.Invoke(); } }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get => svg; set { svg = value; Changed?.Invoke(); } }
        public Size SvgImageSize { get => svgSize; set { svgSize = value; Changed?.Invoke(); } }
    }

    public class BarItem : Component
    {
        string caption = string.Empty;
        BarItemPaintStyle paintStyle;
        SuperToolTip superTip;
        internal readonly List<BarItemLink> Links = new List<BarItemLink>();

        public BarItem() { ImageOptions.Changed += Update; }
        public BarItem(BarManager manager, string caption) : this() { Manager = manager; Caption = caption; }

        public BarManager Manager { get; set; }
        public object Tag { get; set; }
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
        public string Caption { get => caption; set { caption = value ?? string.Empty; Update(); } }
        public BarItemPaintStyle PaintStyle { get => paintStyle; set { paintStyle = value; Update(); } }
        public SuperToolTip SuperTip
        {
            get => superTip;
            set { if (superTip != null) superTip.Changed -= Update; superTip = value; if (value != null) value.Changed += Update; Update(); }
        }

        public event ItemClickEventHandler ItemClick;

        internal void OnClick(BarItemLink link) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));

        // A menu entry in a menu or popup, a button on a tool or status bar.
        internal virtual ToolStripItem CreateView(bool menu) => menu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();

        internal void Apply(ToolStripItem v, bool menu)
        {
            v.Text = Caption;
            // Only the raster Image is shown; SvgImage and SvgImageSize are stored but never drawn
            // here, unlike DevExpress, which renders the SVG at that size.
            v.Image = ImageOptions.Image;
            v.ToolTipText = superTip?.ToString() ?? string.Empty;
            if (!menu)
                v.DisplayStyle = v.Image == null || PaintStyle == BarItemPaintStyle.Caption || PaintStyle == BarItemPaintStyle.CaptionInMenu
                    ? ToolStripItemDisplayStyle.Text
                    : PaintStyle == BarItemPaintStyle.CaptionGlyph ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image;
        }

        void Update()
        {
            foreach (var l in Links)
                if (l.View != null) Apply(l.View, l.Menu);
        }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) : base(manager, caption) { }
    }

    /// <summary>A drop-down menu of its own item links.</summary>
    public class BarSubItem : BarItem
    {
        public BarSubItem() { ItemLinks = new BarItemLinkCollection(Refill); }
        public DefaultBoolean AllowDrawArrow { get; set; }
        public BarItemLinkCollection ItemLinks { get; }
        public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);

        internal override ToolStripItem CreateView(bool menu)
        {
            ToolStripDropDownItem v = menu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton { ShowDropDownArrow = AllowDrawArrow != DefaultBoolean.False };
            ItemLinks.Fill(v.DropDownItems, true);
            return v;
        }

        void Refill()
        {
            foreach (var l in Links)
                if (l.View is ToolStripDropDownItem d) ItemLinks.Fill(d.DropDownItems, true);
        }
    }

    public class BarItemLink
    {
        readonly BarItemLinkCollection owner;
        bool beginGroup;
        internal ToolStripItem View;
        internal bool Menu;

        internal BarItemLink(BarItem item, BarItemLinkCollection owner) { Item = item; this.owner = owner; item.Links.Add(this); }

        public BarItem Item { get; }
        public bool BeginGroup { get => beginGroup; set { beginGroup = value; owner.OnChanged(); } }
    }

    public class BarItemLinkCollection : Collection<BarItemLink>
    {
        readonly Action changed;
        internal BarItemLinkCollection(Action changed) { this.changed = changed; }

        public BarItemLink Add(BarItem item) { var l = new BarItemLink(item, this); Add(l); return l; }

        internal void OnChanged() => changed?.Invoke();
        protected override void InsertItem(int index, BarItemLink item) { base.InsertItem(index, item); OnChanged(); }
        protected override void RemoveItem(int index) { this[index].Item.Links.Remove(this[index]); base.RemoveItem(index); OnChanged(); }
        protected override void ClearItems() { foreach (var l in this) l.Item.Links.Remove(l); base.ClearItems(); OnChanged(); }

        // Rebuilds the shown entries of these links; a group start becomes a separator.
        internal void Fill(ToolStripItemCollection target, bool menu)
        {
            target.Clear();
            foreach (var l in this)
            {
                if (l.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                var v = l.Item.CreateView(menu);
                l.View = v;
                l.Menu = menu;
                l.Item.Apply(v, menu);
                if (!(l.Item is BarSubItem)) v.Click += (s, e) => l.Item.OnClick(l);
                target.Add(v);
            }
        }
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item, bool beginGroup = false) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    /// <summary>Adding an entry adds the link of its item.</summary>
    public class LinksInfo : Collection<LinkPersistInfo>
    {
        readonly Func<BarItem, BarItemLink> add;
        internal LinksInfo(PopupMenu o) { add = o.AddItem; }
        protected override void InsertItem(int index, LinkPersistInfo item) { base.InsertItem(index, item); add(item.Item).BeginGroup = item.BeginGroup; }
    }

    public class BarOptions
    {
        /// <summary>
        /// MultiLine and AllowQuickCustomization are stored but never read, so items here stay on
        /// one row with no customization button, unlike DevExpress, where these wrap items onto
        /// more rows and show the quick customization button.
        /// </summary>
        public bool UseWholeRow { get; set; }
        public bool MultiLine { get; set; }
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DrawDragBorder { get; set; } = true;
    }

    public class Bar
    {
        BarDockStyle dockStyle = BarDockStyle.Top;
        internal ToolStrip Strip;

        public Bar() { ItemLinks = new BarItemLinkCollection(() => Manager?.Sync()); }
        public Bar(BarManager manager, string name) : this() { Text = name; BarName = name; manager.Bars.Add(this); }

        public BarManager Manager { get; internal set; }
        public string BarName { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// Setting Visible does not call Sync, so the change shows only at the next sync (a dock,
        /// link, bar or manager change), unlike DevExpress, where the bar hides or shows at once.
        /// </summary>
        public bool Visible { get; set; } = true;
        /// <summary>
        /// Stored only: the strips here cannot be dragged or floated, unlike DevExpress, where this
        /// limits where the user may dock the bar.
        /// </summary>
        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
        public BarDockStyle DockStyle { get => dockStyle; set { dockStyle = value; Manager?.Sync(); } }
        public BarOptions OptionsBar { get; } = new BarOptions();
        public BarItemLinkCollection ItemLinks { get; }

        public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);
    }

    public class Bars : Collection<Bar>
    {
        readonly BarManager manager;
        internal Bars(BarManager manager) { this.manager = manager; }
        protected override void InsertItem(int index, Bar item) { item.Manager = manager; base.InsertItem(index, item); manager.Sync(); }
        protected override void RemoveItem(int index) { manager.Drop(this[index]); base.RemoveItem(index); }
    }

    /// <summary>An invisible control that a bar manager puts among its form's controls.</summary>
    public class BarDockControl : Control
    {
        internal BarDockControl(BarManager manager) { Manager = manager; Visible = false; Size = Size.Empty; }
        public BarManager Manager { get; }
    }

    /// <summary>
    /// A component whose bars become strips docked on its form, the main menu outermost at the top
    /// and the status bar at the bottom.
    /// </summary>
    public class BarManager : Component
    {
        Control form;
        BarDockControl dock;
        Bar mainMenu, statusBar;
        int updating;

        public BarManager() { Bars = new Bars(this); }
        public BarManager(IContainer container) : this() { container.Add(this); }

        public Bars Bars { get; }
        public Bar MainMenu { get => mainMenu; set { mainMenu = value; Sync(); } }
        public Bar StatusBar { get => statusBar; set { statusBar = value; Sync(); } }

        public Control Form
        {
            get => form;
            set
            {
                if (form == value) return;
                if (form != null) { dock.Dispose(); foreach (var b in Bars) Drop(b); }
                form = value;
                form?.Controls.Add(dock = new BarDockControl(this));
                Sync();
            }
        }

        public void BeginUpdate() => updating++;
        public void EndUpdate() { if (updating > 0) updating--; Sync(); }

        internal void Drop(Bar b)
        {
            if (b.Strip == null) return;
            b.Strip.Parent?.Controls.Remove(b.Strip);
            b.Strip.Dispose();
            b.Strip = null;
        }

        internal void Sync()
        {
            if (updating > 0 || form == null) return;
            form.SuspendLayout();
            foreach (var b in Bars)
            {
                bool menu = b == mainMenu, status = b == statusBar;
                Type kind = menu ? typeof(MenuStrip) : status ? typeof(StatusStrip) : typeof(ToolStrip);
                if (b.Strip == null || b.Strip.GetType() != kind)
                {
                    Drop(b);
                    b.Strip = (ToolStrip)Activator.CreateInstance(kind);
                    b.Strip.Text = b.Text;
                    form.Controls.Add(b.Strip);
                }
                var s = b.Strip;
                s.Visible = b.Visible;
                // A bar docked None or Standalone falls to the top here, unlike DevExpress, where
                // None leaves the bar floating and Standalone puts it in a standalone bar dock
                // control.
                s.Dock = status ? DockStyle.Bottom : b.DockStyle == BarDockStyle.Bottom ? DockStyle.Bottom
                    : b.DockStyle == BarDockStyle.Left ? DockStyle.Left : b.DockStyle == BarDockStyle.Right ? DockStyle.Right : DockStyle.Top;
                s.Stretch = b.OptionsBar.UseWholeRow || menu || status;
                if (!b.OptionsBar.DrawDragBorder || menu || status) s.GripStyle = ToolStripGripStyle.Hidden;
                if (status) s.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
                if (menu && form is Form f) f.MainMenuStrip = (MenuStrip)s;
                b.ItemLinks.Fill(s.Items, menu);
                Edge.Keep(s, menu ? 3 : status ? 1 : 0);
            }
            form.ResumeLayout(true);
        }
    }

    /// <summary>
    /// Keeps bars and ribbons docked outside the other controls of their parent, also of controls
    /// added later: they are moved to the end of the parent's controls (docked first), the highest
    /// rank last, so outermost.
    /// </summary>
    internal static class Edge
    {
        static readonly Dictionary<Control, int> ranks = new Dictionary<Control, int>();
        static readonly HashSet<Control> hooked = new HashSet<Control>();

        internal static void Keep(Control c, int rank)
        {
            if (!ranks.ContainsKey(c)) { c.ParentChanged += (s, e) => Hook(c.Parent); c.Disposed += (s, e) => ranks.Remove(c); }
            ranks[c] = rank;
            Hook(c.Parent);
        }

        static void Hook(Control p)
        {
            if (p == null) return;
            if (hooked.Add(p))
            {
                p.ControlAdded += (s, e) => { if (!ranks.ContainsKey(e.Control)) Restack(p); };
                p.Disposed += (s, e) => hooked.Remove(p);
            }
            Restack(p);
        }

        static void Restack(Control p)
        {
            foreach (var c in p.Controls.Cast<Control>().Where(ranks.ContainsKey).OrderBy(c => ranks[c]).ToList()) c.SendToBack();
        }
    }

    /// <summary>A context menu of its item links, shown at a screen point.</summary>
    public class PopupMenu : Component
    {
        ContextMenuStrip strip;

        public PopupMenu() { ItemLinks = new BarItemLinkCollection(null); LinksPersistInfo = new LinksInfo(this); }

        public BarManager Manager { get; set; }
        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo { get; }
        public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);

        public void ShowPopup(Point screenPoint)
        {
            strip?.Dispose();
            strip = new ContextMenuStrip();
            ItemLinks.Fill(strip.Items, true);
            strip.Show(screenPoint);
        }

        protected override void Dispose(bool disposing) { if (disposing) strip?.Dispose(); base.Dispose(disposing); }
    }
}
