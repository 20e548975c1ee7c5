/*
 * xUnit tests for WinFormsControlBuilder and the extension helpers used with it: forms, bar
 * managers and ribbons, editors generated from an object's properties, ribbon action buttons, a
 * scheduler, dialog forms, SVG icon lookup and small layout helpers. The nested fixture classes
 * steer, through their properties and attributes, what InstallEditors and InstallActionButtons
 * build. Each test then asserts on the resulting control tree or on the bound object. xUnit
 * creates a new instance of this class for each test, so the builder field and its ContextObjects
 * are fresh every time, while the static CountAction.Runs and DevExpressUtils.RessourceAssembly
 * carry over between tests. Tests that open a modal dialog pass a callback to Ui.OnForm before
 * making the call that shows the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belveza.Forms.Attributes;
using Belveza.Forms.ControlBuilder;
using Belveza.Forms.Schema;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraLayout;
using DevExpress.XtraScheduler;
using Xunit;

namespace Belveza.Forms.Tests
{
    public class BuilderTests
    {
        /// <summary>
        /// Two members, so the Shape combo box can be checked to list exactly Round and then
        /// Square.
        /// </summary>
        public enum Shape { Round, Square }

        /// <summary>
        /// Reference target for Refs. ToString returns Name, so the Favourite combo's items compare
        /// as a, b and c.
        /// </summary>
        public class Topic
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public override string ToString() => Name;
        }

        /// <summary>
        /// Element type of Doc.Lines. It has no DataAction attribute, so InstallActionButtons on it
        /// must return an empty list.
        /// </summary>
        public class Line
        {
            public string Text { get; set; }
        }

        /// <summary>
        /// Added to builder.ContextObjects as the source of Topic objects. Ids 1 to 3 pair with
        /// names a to c, so Refs.TopicIds starting as "2" points at the second item.
        /// </summary>
        public class TopicStore
        {
            public List<Topic> Topics { get; } = new List<Topic> { new Topic { Id = 1, Name = "a" }, new Topic { Id = 2, Name = "b" }, new Topic { Id = 3, Name = "c" } };
        }

        /// <summary>
        /// One property per basic editor kind. Note is moved to chapter Extra and Lines becomes a
        /// tab of its own, so only Name through Note appear in the returned mapping.
        /// </summary>
        public class Doc
        {
            public string Name { get; set; }
            public bool Active { get; set; }
            public Shape Shape { get; set; }
            public DateTime Due { get; set; }
            [DataEditor(Chapter = "Extra")] public string Note { get; set; }
            public List<Line> Lines { get; set; } = new List<Line> { new Line { Text = "l1" } };
        }

        /// <summary>
        /// The same editors are reached in two ways: by DataEditor EditorType (Secret, Shade, Body,
        /// Remark), and with no attribute, from the property name or type (UserPassword, BackColor,
        /// LogFile, DataPath, FileDate, Picture). Hidden and NotBrowsable must get no editor at
        /// all.
        /// </summary>
        public class Kinds
        {
            [DataEditor(EditorType = EditorType.Password)] public string Secret { get; set; }
            [DataEditor(EditorType = EditorType.Color)] public string Shade { get; set; }
            [DataEditor(EditorType = EditorType.MemoEx)] public string Body { get; set; }
            [DataEditor(EditorType = EditorType.Memo, AcceptsTab = true)] public string Remark { get; set; }
            public string UserPassword { get; set; }
            public string BackColor { get; set; }
            public string LogFile { get; set; }
            public string DataPath { get; set; }
            public DateTime? FileDate { get; set; }
            public Image Picture { get; set; }
            [DataEditor(Visible = false)] public string Hidden { get; set; }
            [Browsable(false)] public string NotBrowsable { get; set; }
        }

        /// <summary>
        /// TopicIds stores Topic.Id values as strings, so checking items in the list rewrites the
        /// strings. Favourite is typed object and must still get a combo of Topic objects.
        /// </summary>
        public class Refs
        {
            [DataEditor(ReferenceType = typeof(Topic))] public List<string> TopicIds { get; set; } = new List<string> { "2" };
            [DataEditor(ReferenceType = typeof(Topic))] public object Favourite { get; set; }
            [DataEditor(ExampleValue = "sample", InfoText = "help")] public string Note { get; set; }
        }

        /// <summary>
        /// The form-level label location is Top, and Own overrides it with Right. Chapter names
        /// compare without case and keep the first spelling: Y's "B" lands in Own's "b" and Z's "a"
        /// lands in X's "A". GetChapterNames gives * for the default chapter first.
        /// </summary>
        [DataForm(LabelLocation = EditorLabelLocation.Top)]
        public class Labels
        {
            public string Plain { get; set; }
            [DataEditor(LabelLocation = EditorLabelLocation.Right, Chapter = "b")] public string Own { get; set; }
            [DataEditor(Chapter = "A")] public string X { get; set; }
            [DataEditor(Chapter = "B")] public string Y { get; set; }
            [DataEditor(Chapter = "a")] public string Z { get; set; }
        }

        /// <summary>
        /// Runs is static and never reset, so tests read it before clicking and compare the change.
        /// </summary>
        public class CountAction : IDataAction
        {
            public static int Runs;
            public void Execute(object context) => Runs++;
        }

        /// <summary>
        /// The base class's action must get its own ribbon group, placed after the derived type's
        /// group.
        /// </summary>
        [DataAction(Caption = "Base", ActionType = typeof(CountAction))]
        public class BaseThing
        {
        }

        /// <summary>
        /// Run has an action type and a tooltip. Stop has neither, so clicking it must leave
        /// CountAction.Runs unchanged and its item has no SuperTip.
        /// </summary>
        [DataAction(Caption = "Run", Tooltip = "Runs it", ActionType = typeof(CountAction))]
        [DataAction(Caption = "Stop")]
        public class Thing : BaseThing
        {
        }

        readonly WinFormsControlBuilder builder = new WinFormsControlBuilder();

        /// <summary>
        /// The form is docked, sized and shown only while the group has no parent. A second call
        /// with the same group reinstalls into it, which the rebuild test uses to check that the
        /// old layout items are replaced and not added to.
        /// </summary>
        List<EditorMapping> Install(Form form, LayoutControlGroup group, object obj, EditorLabelLocation loc = EditorLabelLocation.Default)
        {
            if (group.Parent == null)
            {
                group.Dock = DockStyle.Fill;
                form.Controls.Add(group);
                form.Size = new Size(600, 500);
                form.Show();
            }
            return builder.InstallEditors(group, obj, true, loc);
        }

        /// <summary>
        /// Single throws unless exactly one mapping has this property name, so every caller also
        /// asserts that the property was mapped once.
        /// </summary>
        static BaseEdit Editor(List<EditorMapping> map, string name) => map.Single(m => m.Property.Name == name).Editor;

        /// <summary>
        /// Clicks the Button found through Ui.All whose Tag is an EditorButton of the given kind.
        /// First throws if the editor has no such button.
        /// </summary>
        static void PressEditorButton(BaseEdit edit, ButtonPredefines kind)
        {
            Ui.All<Button>(edit).First(b => b.Tag is EditorButton eb && eb.Kind == kind).PerformClick();
        }

        /// <summary>
        /// The cast throws unless the editor's parent is a LayoutControlItem, so this also checks
        /// where the editor was placed.
        /// </summary>
        static Locations LabelAt(List<EditorMapping> map, string name) => ((LayoutControlItem)Editor(map, name).Parent).TextLocation;

        /// <summary>
        /// Finds the ribbon item by its Text among ToolStrip items, so the click goes through
        /// ToolStripItem.PerformClick.
        /// </summary>
        static ToolStripItem RibbonButton(RibbonPageGroup g, string caption)
        {
            return Ui.All<ToolStrip>(g).SelectMany(s => s.Items.Cast<ToolStripItem>()).First(i => i.Text == caption);
        }

        /// <summary>
        /// GetBarManager must give null before InstallBarManager and the same instance after it.
        /// The main and status bars are told apart by their Tags main and status, and InstallRibbon
        /// must add exactly one RibbonStatusBar.
        /// </summary>
        [Fact]
        public void FormsAndBarsAreBuiltAndFound()
        {
            using (var form = builder.InstallForm("Title", 500, 300, FormStartPosition.CenterScreen))
            {
                Assert.Equal(("Title", 500, 300, FormStartPosition.CenterScreen), (form.Text, form.Width, form.Height, form.StartPosition));
                Assert.Null(builder.GetBarManager(form));
                var bm = builder.InstallBarManager(form);
                Assert.Same(bm, builder.GetBarManager(form));
                Assert.Equal(new object[] { "main", "status" }, new[] { bm.MainMenu.Tag, bm.StatusBar.Tag });
                Assert.Equal(BarDockStyle.Bottom, bm.StatusBar.DockStyle);
                var ribbon = builder.InstallRibbon(form);
                Assert.Contains(ribbon, form.Controls.Cast<Control>());
                Assert.Single(form.Controls.OfType<RibbonStatusBar>());
            }
            Assert.Equal("Caption", builder.CreateLabel("Caption").Text);
            var cbo = builder.CreateComboBox(new[] { "x", "y" }, 120);
            Assert.Equal(new object[] { "x", "y" }, cbo.Properties.Items);
            Assert.Equal(120, cbo.Width);
        }

        /// <summary>
        /// Each flag leaves out only its own bar: without the status bar only mainBar remains, and
        /// without the menu only statusBar remains. InstallRibbon(form, false) adds no
        /// RibbonStatusBar, and GetBarManager(null) returns null instead of throwing.
        /// </summary>
        [Fact]
        public void InstallBarManagerAndRibbonOnlyRequestedBars()
        {
            using (var form = new XtraForm())
            {
                var bm = builder.InstallBarManager(form, installStatusBar: false);
                Assert.Null(bm.StatusBar);
                Assert.Equal("mainBar", bm.Bars.Single().BarName);
                builder.InstallRibbon(form, false);
                Assert.Empty(form.Controls.OfType<RibbonStatusBar>());
            }
            using (var form = new XtraForm())
            {
                var bm = builder.InstallBarManager(form, installMenuBar: false);
                Assert.Null(bm.MainMenu);
                Assert.Equal("statusBar", bm.Bars.Single().BarName);
            }
            Assert.Null(builder.GetBarManager(null));
        }

        /// <summary>
        /// Editors follow declaration order, without Lines. The tab for Extra comes first and is
        /// selected, while Lines forms the second tab, which holds a single GridControl. Editor
        /// changes must reach doc directly: Text "Neu" becomes doc.Name and EditValue Square
        /// becomes doc.Shape.
        /// </summary>
        [Fact]
        public void InstallEditorsOneBoundEditorPerPropertyWithChapters()
        {
            var doc = new Doc();
            using (var form = new Form())
            {
                var group = new LayoutControlGroup();
                var map = Install(form, group, doc);
                Assert.Equal(new[] { "Name", "Active", "Shape", "Due", "Note" }, map.Select(m => m.Property.Name));
                Assert.IsType<TextEdit>(Editor(map, "Name"));
                Assert.IsType<CheckEdit>(Editor(map, "Active"));
                Assert.Equal(new object[] { Shape.Round, Shape.Square }, ((ComboBoxEdit)Editor(map, "Shape")).Properties.Items);
                Assert.IsType<DateEdit>(Editor(map, "Due"));
                var tabs = Ui.All<TabbedControlGroup>(group).Single();
                Assert.Equal(new[] { "Extra", "Lines" }, tabs.TabPages.Select(p => p.Text));
                Assert.Same(tabs.TabPages[0], tabs.SelectedTabPage);
                Assert.Contains(Editor(map, "Note"), Ui.All<BaseEdit>(tabs.TabPages[0]));
                Assert.Single(Ui.All<GridControl>(tabs.TabPages[1]));
                Editor(map, "Name").Text = "Neu";
                Editor(map, "Shape").EditValue = Shape.Square;
                ((CheckEdit)Editor(map, "Active")).Checked = true;
                Assert.Equal(("Neu", Shape.Square, true), (doc.Name, doc.Shape, doc.Active));
            }
        }

        [Fact]
        public void InstallEditorsEditorChosenByAttributeNameAndType()
        {
            using (var form = new Form())
            {
                var map = Install(form, new LayoutControlGroup(), new Kinds());
                var secret = Assert.IsType<TextEdit>(Editor(map, "Secret"));
                Assert.True(secret.Properties.UseSystemPasswordChar);
                Assert.IsType<ColorPickEdit>(Editor(map, "Shade"));
                Assert.IsType<MemoExEdit>(Editor(map, "Body"));
                Assert.True(Assert.IsType<MemoEdit>(Editor(map, "Remark")).Properties.AcceptsTab);
                Assert.True(Assert.IsType<TextEdit>(Editor(map, "UserPassword")).Properties.UseSystemPasswordChar);
                Assert.IsType<ColorPickEdit>(Editor(map, "BackColor"));
                Assert.IsType<ButtonEdit>(Editor(map, "LogFile"));
                Assert.IsType<ButtonEdit>(Editor(map, "DataPath"));
                Assert.IsType<DateEdit>(Editor(map, "FileDate"));
                Assert.IsType<PictureEdit>(Editor(map, "Picture"));
                Assert.DoesNotContain(map, m => m.Property.Name == "Hidden" || m.Property.Name == "NotBrowsable");
            }
        }

        /// <summary>
        /// Reinstalling with Bottom replaces the form default Top but not Own's Right. Afterwards
        /// the group still holds one LayoutControlItem, for Plain, the only property in the default
        /// chapter, and one TabbedControlGroup.
        /// </summary>
        [Fact]
        public void InstallEditorsLabelLocationOrderAndRebuild()
        {
            Assert.Equal(new[] { "*", "b", "A" }, DataFormAttribute.GetChapterNames(typeof(Labels)));
            using (var form = new Form())
            {
                var group = new LayoutControlGroup();
                var map = Install(form, group, new Labels());
                Assert.Equal((Locations.Top, Locations.Right), (LabelAt(map, "Plain"), LabelAt(map, "Own")));
                Assert.Equal(new[] { "b", "A" }, Ui.All<TabbedControlGroup>(group).Single().TabPages.Select(p => p.Text));
                Assert.Equal(new[] { "b", "A" }, new[] { "Y", "Z" }.Select(n => map.Single(m => m.Property.Name == n).ChapterName));
                map = Install(form, group, new Labels(), EditorLabelLocation.Bottom);
                Assert.Equal((Locations.Bottom, Locations.Right), (LabelAt(map, "Plain"), LabelAt(map, "Own")));
                Assert.Single(group.Controls.OfType<LayoutControlItem>());
                Assert.Single(group.Controls.OfType<TabbedControlGroup>());
            }
        }

        /// <summary>
        /// TopicIds starts as "2", so index 1 (b) is checked. Checking a and unchecking b must
        /// leave exactly "1". Note's Delete button writes the ExampleValue "sample" into the
        /// object. Its Glyph button must show a message form titled INFO, which the callback closes
        /// with OK.
        /// </summary>
        [Fact]
        public void InstallEditorsReferenceListsAndExampleAndInfoButtons()
        {
            var refs = new Refs();
            builder.ContextObjects.Add(new TopicStore());
            using (var form = new Form())
            {
                var group = new LayoutControlGroup();
                var map = Install(form, group, refs);
                var list = Ui.All<CheckedListBoxControl>(group).Single();
                Assert.Equal(new[] { 1 }, list.CheckedIndices.Cast<int>());
                list.SetItemChecked(0, true);
                list.SetItemChecked(1, false);
                Assert.Equal(new[] { "1" }, refs.TopicIds);
                var fav = Assert.IsType<ComboBoxEdit>(Editor(map, "Favourite"));
                Assert.Equal(new[] { "a", "b", "c" }, fav.Properties.Items.Select(i => i.ToString()));
                Assert.Equal(TextEditStyles.HideTextEditor, fav.Properties.TextEditStyle);
                var note = Editor(map, "Note");
                PressEditorButton(note, ButtonPredefines.Delete);
                Assert.Equal("sample", refs.Note);
                string shown = null;
                Ui.OnForm<Form>(f => { shown = f.Text; Ui.Press(f, "OK"); }, f => f.GetType().Name == "MessageBoxForm");
                PressEditorButton(note, ButtonPredefines.Glyph);
                Assert.Equal("INFO", shown);
            }
        }

        /// <summary>
        /// Groups are tagged with the type that declares their actions, the derived type first. A
        /// second call must return equal groups and add nothing, leaving two groups and three
        /// ribbon items.
        /// </summary>
        [Fact]
        public void InstallActionButtonsGroupPerDeclaringTypeReusedOnSecondCall()
        {
            var ribbon = new RibbonControl();
            var page = new RibbonPage("Actions");
            ribbon.Pages.Add(page);
            var groups = builder.InstallActionButtons(page, typeof(Thing));
            Assert.Equal(new[] { typeof(Thing), typeof(BaseThing) }, groups.Select(g => g.Tag));
            Assert.Equal(new[] { "Run", "Stop" }, groups[0].ItemLinks.Select(l => l.Item.Caption));
            Assert.Equal("Base", groups[1].ItemLinks.Single().Item.Caption);
            Assert.Equal("Runs it", groups[0].ItemLinks[0].Item.SuperTip.ToString());
            Assert.Null(groups[0].ItemLinks[1].Item.SuperTip);
            int runs = CountAction.Runs;
            RibbonButton(groups[0], "Stop").PerformClick();
            Assert.Equal(runs, CountAction.Runs);
            RibbonButton(groups[0], "Run").PerformClick();
            Assert.Equal(runs + 1, CountAction.Runs);
            Assert.Equal(groups, builder.InstallActionButtons(page, typeof(Thing)));
            Assert.Equal(2, page.Groups.Count);
            Assert.Equal(3, ribbon.Items.Count);
            Assert.Empty(builder.InstallActionButtons(page, typeof(Line)));
        }

        /// <summary>
        /// The appointment's End must be Date plus Duration: 9:00 plus two hours gives 11:00 on the
        /// same day.
        /// </summary>
        [Fact]
        public void CreateSchedulerControlMonthViewWithAppointments()
        {
            var start = new DateTime(2024, 5, 3, 9, 0, 0);
            var list = new List<AppointmentInfo> { new AppointmentInfo { Date = start, Duration = TimeSpan.FromHours(2), Caption = "Meeting" } };
            using (var parent = new Panel())
            {
                var s = builder.CreateSchedulerControl(list, parent);
                Assert.Same(parent, s.Parent);
                Assert.Equal((DockStyle.Fill, SchedulerViewType.Month), (s.Dock, s.ActiveViewType));
                var a = s.DataStorage.Appointments.Single();
                Assert.Equal(("Meeting", start, start.AddHours(2)), (a.Subject, a.Start, a.End));
            }
        }

        /// <summary>
        /// The client size is checked only as at least 400 by 300, not as an exact match.
        /// </summary>
        [Fact]
        public void ShowDialogFormSizedResizableContentOk()
        {
            var box = new TextBox();
            Size client = Size.Empty;
            bool holdsBox = false;
            FormBorderStyle border = FormBorderStyle.None;
            string text = null;
            Ui.OnForm<XtraDialogForm>(f =>
            {
                (client, holdsBox, border, text) = (f.ClientSize, Ui.All<TextBox>(f).Contains(box), f.FormBorderStyle, f.Text);
                Ui.Press(f, "OK");
            });
            Assert.Equal(DialogResult.OK, builder.ShowDialogForm(box, "Cap", 400, 300, resizable: true));
            Assert.True(holdsBox);
            Assert.Equal(("Cap", FormBorderStyle.Sizable), (text, border));
            Assert.True(client.Width >= 400 && client.Height >= 300, client.ToString());
        }

        /// <summary>
        /// With no size given, the dialog is FixedDialog. With only width 400, the box's parent
        /// gets MinimumSize 400 by 0, the unset height staying 0. Closing the form without pressing
        /// a button must still return Cancel.
        /// </summary>
        [Fact]
        public void ShowDialogFormUnsizedFixedCancel()
        {
            var box = new TextBox();
            Control parent = null;
            FormBorderStyle border = FormBorderStyle.None;
            Ui.OnForm<XtraDialogForm>(f =>
            {
                (parent, border) = (box.Parent, f.FormBorderStyle);
                Ui.Press(f, "Cancel");
            });
            Assert.Equal(DialogResult.Cancel, builder.ShowDialogForm(box));
            Assert.IsType<XtraDialogForm>(parent);
            Assert.Equal(FormBorderStyle.FixedDialog, border);
            Size min = Size.Empty;
            Ui.OnForm<XtraDialogForm>(f =>
            {
                min = box.Parent.MinimumSize;
                f.Close();
            });
            Assert.Equal(DialogResult.Cancel, builder.ShowDialogForm(box, width: 400));
            Assert.Equal(new Size(400, 0), min);
        }

        /// <summary>
        /// AddMenu lowercases the caption for the Tag ("File" gives file). The button added with
        /// true gets a link with BeginGroup set, an SVG whose root id is caller, and CaptionGlyph
        /// paint. "Save (as" gets no image, and a null caption falls back to New Item.
        /// </summary>
        [Fact]
        public void ToolbarHelpersMenusButtonsAndBarLookup()
        {
            using (var form = builder.InstallForm())
            {
                var bm = builder.InstallBarManager(form);
                Assert.Same(bm.MainMenu, bm.GetMainBar());
                Assert.Same(bm.StatusBar, bm.GetStatusBar());
                var menu = bm.GetMainBar().AddMenu("File");
                Assert.Equal("file", menu.Tag);
                Assert.Same(menu, bm.MainMenu.ItemLinks.Single().Item);
                var tb = bm.NewToolbarBuilder("status");
                Assert.Same(bm.StatusBar, tb.Bar);
                var btn = tb.AddButton("Task-Runners", true);
                var link = bm.StatusBar.ItemLinks.Single();
                Assert.Same(btn, link.Item);
                Assert.True(link.BeginGroup);
                Assert.Equal("caller", btn.ImageOptions.SvgImage.Document.DocumentElement.GetAttribute("id"));
                Assert.Equal(BarItemPaintStyle.CaptionGlyph, btn.PaintStyle);
                Assert.Null(tb.AddButton("Save (as").ImageOptions.SvgImage);
                var popup = new PopupMenu();
                var item = popup.AddMenuItem(null, true);
                Assert.Equal("New Item", item.Caption);
                Assert.Same(item, popup.ItemLinks.Single().Item);
            }
        }

        /// <summary>
        /// RessourceAssembly is static, so finally sets it back to null. "play" yields no image and
        /// keeps PaintStyle Standard, and "CLOUD" yields one. "auto" goes by the item's Tag, so
        /// keys gives none and gear gives one. Bar patterns ignore case: ^status$ finds the bar
        /// named Status.
        /// </summary>
        [Fact]
        public void SetIconAndBarLookupMatchByPattern()
        {
            DevExpressUtils.RessourceAssembly = typeof(DevExpressUtils).Assembly;
            try
            {
                var exact = new BarButtonItem();
                exact.SetIcon("play");
                Assert.Null(exact.ImageOptions.SvgImage);
                Assert.Equal(BarItemPaintStyle.Standard, exact.PaintStyle);
                var prefix = new BarButtonItem();
                prefix.SetIcon("CLOUD");
                Assert.NotNull(prefix.ImageOptions.SvgImage);
                var auto = new BarButtonItem { Tag = "keys" };
                auto.SetIcon("auto");
                Assert.Null(auto.ImageOptions.SvgImage);
                auto.Tag = "gear";
                auto.SetIcon("auto");
                Assert.NotNull(auto.ImageOptions.SvgImage);
            }
            finally
            {
                DevExpressUtils.RessourceAssembly = null;
            }
            var bm = new BarManager();
            new Bar(bm, "Status");
            new Bar(bm, "Tools 2");
            Assert.Null(bm.GetStatusBar());
            Assert.Same(bm.Bars[0], bm.GetStatusBar("^status$"));
            Assert.Same(bm.Bars[1], bm.GetBarByRegEx(@"TOOLS \d"));
            Assert.Null(bm.GetMainBar());
            // NewToolbarBuilder returns null both when no bar matches and when the manager itself
            // is null.
            Assert.Null(bm.NewToolbarBuilder("main"));
            Assert.Null(((BarManager)null).NewToolbarBuilder("main"));
        }

        /// <summary>
        /// Each case checks the root element's id attribute: a file name or alias maps to its icon,
        /// an unknown name falls back to task-runners-svgrepo-com, and null gives play.
        /// </summary>
        [Theory]
        [InlineData("Keys.svg", "keys")]
        [InlineData("iconmonstr-key-2.svg", "keys")]
        [InlineData("icons/cloud-service", "cloud-service")]
        [InlineData("no-such-icon.svg", "task-runners-svgrepo-com")]
        [InlineData(null, "play")]
        public void GetSvgImageByNameAliasOrFallback(string name, string icon)
        {
            Assert.Equal(icon, DataActionIconProvider.GetSvgImage(name).Document.DocumentElement.GetAttribute("id"));
        }

        /// <summary>
        /// The temporary file exists, so the open dialog accepts it. The callback types its path
        /// into the topmost ComboBox of exactly that type and presses Open. The Ellipsis button
        /// must then put the path into the editor.
        /// </summary>
        [Fact]
        public void OpenFilePickerEllipsisWritesChosenFile()
        {
            var file = Path.GetTempFileName();
            try
            {
                using (var form = new Form())
                {
                    var be = new ButtonEdit();
                    form.Controls.Add(be);
                    be.AddOpenFilePicker(new[] { "All|*.*" });
                    form.Show();
                    Ui.OnForm<Form>(f =>
                    {
                        Ui.All<ComboBox>(f).Where(c => c.GetType() == typeof(ComboBox)).OrderBy(c => c.Top).First().Text = file;
                        Ui.Press(f, "Open");
                    }, f => f != form && f.Text == "Open");
                    PressEditorButton(be, ButtonPredefines.Ellipsis);
                    Assert.Equal(file, be.Text);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The anchor's Left 20 plus Width 100 plus 10 gives 130, and ctl joins the anchor's
        /// parent. Vertical centring in the 25-high panel gives (25 - 10) / 2 = 7; a 40-high
        /// control would give -7 and must be clamped to 0. Given only a parent, the control starts
        /// at 10, and with neither argument the call throws.
        /// </summary>
        [Fact]
        public void ControlHelpersPlacementTreeNodesAndTextEditors()
        {
            using (var panel = new Panel { Height = 25 })
            {
                var anchor = new Label { Left = 20, Width = 100 };
                panel.Controls.Add(anchor);
                var ctl = new Button { Height = 10 };
                Assert.Same(ctl, ctl.AdjustControlRight(anchor));
                Assert.Equal((panel, 130), (ctl.Parent, ctl.Left));
                ctl.AdjustControlVertical();
                Assert.Equal(7, ctl.Top);
                ctl.Height = 40;
                ctl.AdjustControlVertical();
                Assert.Equal(0, ctl.Top);
                var lone = new Button();
                lone.AdjustControlRight(parentControl: panel);
                Assert.Equal((panel, 10), (lone.Parent, lone.Left));
                Assert.Throws<ArgumentNullException>(() => new Button().AdjustControlRight());
            }
            var tv = new TreeView();
            tv.Nodes.Add("a").Nodes.Add("a1").Nodes.Add("a11");
            tv.Nodes[0].Nodes.Add("a2");
            tv.Nodes.Add("b");
            // Depth first, each node before its children: a, a1, a11, a2, b.
            Assert.Equal(new[] { "a", "a1", "a11", "a2", "b" }, tv.GetAllTreeNodes().Select(n => n.Text));
            using (var root = new Panel())
            {
                var box = new TextBox();
                var edit = new TextEdit();
                var combo = new ComboBoxEdit();
                var inner = new Panel();
                var nested = new ButtonEdit();
                inner.Controls.Add(nested);
                root.Controls.AddRange(new Control[] { box, edit, combo, new RichTextBox(), inner });
                // TextBox, TextEdit and the ButtonEdit nested in inner count as text editors,
                // while ComboBoxEdit and RichTextBox do not. With false, inner is not searched.
                Assert.Equal(new Control[] { box, edit, nested }, root.GetTextEditorControls());
                Assert.DoesNotContain(nested, root.GetTextEditorControls(false));
            }
        }
    }
}
