// Stand-in for the DevExpress ribbon (see README.md, Stand-ins): a tab control at the top whose
// pages show their groups as captioned boxes of buttons.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Ribbon
{
    /// <summary>
    /// Pages and groups become Windows Forms tab pages and group boxes as they are inserted into
    /// their collections, and each item link becomes a tool strip button. The ribbon keeps a fixed
    /// height of 120 pixels and each group 82, however many buttons it holds, whereas the
    /// DevExpress ribbon draws these elements itself.
    /// </summary>
    public class RibbonControl : Control
    {
        readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Height = 120;
            Controls.Add(tabs);
            Pages = new RibbonPageCollection(this, tabs);
            Edge.Keep(this, 2);
        }

        public RibbonPageCollection Pages { get; }

        /// <summary>Every item linked into one of the ribbon's groups.</summary>
        public List<BarItem> Items => Pages.SelectMany(p => p.Groups).SelectMany(g => g.ItemLinks).Select(l => l.Item).Distinct().ToList();
    }

    public class RibbonPageCollection : Collection<RibbonPage>
    {
        readonly RibbonControl ribbon;
        readonly TabControl tabs;
        internal RibbonPageCollection(RibbonControl ribbon, TabControl tabs) { this.ribbon = ribbon; this.tabs = tabs; }
        protected override void InsertItem(int index, RibbonPage item) { base.InsertItem(index, item); item.Ribbon = ribbon; tabs.TabPages.Insert(index, item); }
        protected override void RemoveItem(int index) { tabs.TabPages.Remove(this[index]); this[index].Ribbon = null; base.RemoveItem(index); }
    }

    public class RibbonPage : TabPage
    {
        internal readonly FlowLayoutPanel Panel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };

        public RibbonPage() : this("Page") { }
        public RibbonPage(string text)
        {
            Text = text;
            Controls.Add(Panel);
            Groups = new RibbonPageGroupCollection(this);
        }

        public RibbonControl Ribbon { get; internal set; }
        public RibbonPageGroupCollection Groups { get; }
    }

    public class RibbonPageGroupCollection : Collection<RibbonPageGroup>
    {
        readonly RibbonPage page;
        internal RibbonPageGroupCollection(RibbonPage page) { this.page = page; }
        protected override void InsertItem(int index, RibbonPageGroup item)
        {
            base.InsertItem(index, item);
            page.Panel.Controls.Add(item);
            page.Panel.Controls.SetChildIndex(item, index);
        }
        protected override void RemoveItem(int index) { page.Panel.Controls.Remove(this[index]); base.RemoveItem(index); }
    }

    /// <summary>A captioned box (Text) with a row of buttons, one per item link.</summary>
    public class RibbonPageGroup : GroupBox
    {
        readonly ToolStrip strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, AutoSize = false, CanOverflow = false };

        public RibbonPageGroup() : this(string.Empty) { }
        public RibbonPageGroup(string text)
        {
            Text = text;
            Height = 82;
            Controls.Add(strip);
            ItemLinks = new BarItemLinkCollection(() => { ItemLinks.Fill(strip.Items, false); FitWidth(); });
            strip.Renderer = new ToolStripProfessionalRenderer { RoundedEdges = false };
            strip.ItemAdded += (s, e) => e.Item.TextImageRelation = TextImageRelation.ImageAboveText;
        }

        public BarItemLinkCollection ItemLinks { get; }

        protected override void OnTextChanged(System.EventArgs e) { base.OnTextChanged(e); FitWidth(); }

        void FitWidth() => Width = System.Math.Max(TextRenderer.MeasureText(Text, Font).Width + 20, strip.PreferredSize.Width + 12);
    }

    public class RibbonStatusBar : StatusStrip
    {
        public RibbonStatusBar() { Edge.Keep(this, 1); }
        public RibbonControl Ribbon { get; set; }
    }
}
