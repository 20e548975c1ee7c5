/*
 * Checks DialogTools by opening its real dialogs, message boxes and window helpers, then asserting
 * what each call returns, what was shown and what state is left behind. Each dialog's answer is
 * scripted in a lambda set up before the call that opens it. Values those lambdas capture are
 * asserted only after that call returns. Scoped and WithHelper record which registry keys, folders
 * and files existed beforehand and remove only what a test added. ServerPath and
 * WriteAssembliesXml build the registry entries and the assemblies.xml file that
 * GetActiveXServerPath and the DialogTools class constructor read.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTab;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

namespace Belveza.Forms.Tests
{
    public class DialogToolsTests
    {
        /// <summary>
        /// The foreground window and a system parameter are read through these imports rather than
        /// through DialogTools, so the assertions compare against an independent reading.
        /// </summary>
        [DllImport("libwin32stub.so")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("libwin32stub.so")]
        static extern bool SystemParametersInfo(uint action, uint param, ref uint value, uint winIni);

        [Fact]
        public void PromptOptionsReturnsChosenIndexOrMinusOneOnCancel()
        {
            var options = new[] { "red", "green", "blue" };
            string[] shown = null;
            Ui.OnForm<RadioButtonDialog>(d =>
            {
                // Radios are sorted by Top so that array positions follow the on-screen order;
                // checking radios[2] picks the third option, "blue".
                var radios = Ui.All<RadioButton>(d).OrderBy(r => r.Top).ToArray();
                shown = radios.Select(r => r.Text).ToArray();
                radios[2].Checked = true;
                Ui.Press(d, "OK");
            });
            // Choosing "blue" must return its index 2, and the captured labels must match the
            // options array in the same order.
            Assert.Equal(2, DialogTools.PromptOptions("Colour", options, 300, 250));
            Assert.Equal(options, shown);

            // The second round checks that the last argument preselects an option and that Cancel
            // overrides it.
            bool defaultChecked = false;
            Ui.OnForm<RadioButtonDialog>(d =>
            {
                defaultChecked = Ui.All<RadioButton>(d).Single(r => r.Checked).Text == "green";
                Ui.Press(d, "Cancel");
            });
            // Passing 1 preselects options[1] ("green"), which the lambda records before pressing
            // Cancel; Cancel returns -1, not the preselected index.
            Assert.Equal(-1, DialogTools.PromptOptions("Colour", options, -1, -1, 1));
            Assert.True(defaultChecked);
        }

        [Fact]
        public void MessageBoxesShowCaptionAndQuestionIsTrueOnlyForYes()
        {
            var captions = new List<string>();
            // Message boxes are matched by the runtime type name MessageBoxForm; each one's
            // caption is recorded before the given button is pressed.
            void Answer(string button) => Ui.OnForm<Form>(f => { captions.Add(f.Text); Ui.Press(f, button); }, f => f.GetType().Name == "MessageBoxForm");

            Answer("OK");
            DialogTools.ShowAlertBox("Disk full");
            Answer("OK");
            DialogTools.ShowInfoBox("Saved", "Note");
            Answer("Yes");
            Assert.True(DialogTools.ShowQuestionBox("Delete?"));
            Answer("No");
            Assert.False(DialogTools.ShowQuestionBox("Delete?", "Confirm"));
            // Without a caption argument, the alert uses "PROBLEM" and the question uses
            // "QUESTION"; a passed caption replaces the default. Only Yes makes ShowQuestionBox
            // return true.
            Assert.Equal(new[] { "PROBLEM", "Note", "QUESTION", "Confirm" }, captions);
        }

        [Fact]
        public void PromptInputUsesSingleMultiAndRichBoxesSizedFromOwner()
        {
            string text = "old", prompt = null;
            // With multiline false the dialog is a SingleLineInputBox; its PromptText and the
            // single TextEdit are read and set here.
            Ui.OnForm<SingleLineInputBox>(d => { prompt = d.PromptText; Ui.All<TextEdit>(d).Single().Text = "new"; Ui.Press(d, "OK"); });
            Assert.True(DialogTools.PromptInput("Name", "Your name:", false, ref text));
            Assert.Equal(("Your name:", "new"), (prompt, text));

            using (var owner = new Form { Size = new Size(800, 600) })
            {
                owner.Show();
                Size size = Size.Empty;
                Ui.OnForm<InputBox>(d => { size = d.Size; d.InputText = "discarded"; Ui.Press(d, "Cancel"); });
                // Multiline true opens an InputBox. Negative width and height are taken relative
                // to the owner: 800 - 100 = 700 and 600 - 50 = 550.
                Assert.False(DialogTools.PromptInput("Notes", "", true, ref text, false, owner, -100, -50));
                // Cancel leaves the ref text at its previous value, even though InputText was
                // changed in the dialog.
                Assert.Equal("new", text);
                Assert.Equal(new Size(owner.Width - 100, owner.Height - 50), size);
            }

            Ui.OnForm<RichInputBox>(d => { Ui.All<RichTextBox>(d).Single().Text = "rich words"; Ui.Press(d, "OK"); });
            // The fifth argument true opens a RichInputBox, and text comes back as RTF markup that
            // contains the typed words.
            Assert.True(DialogTools.PromptInput("Rich", "", false, ref text, true));
            Assert.StartsWith(@"{\rtf", text);
            Assert.Contains("rich words", text);
        }

        [Fact]
        public void PromptCredentialsAndPasswordEditCopyButton()
        {
            string user = "bob", password = "old", shownUser = null;
            Ui.OnForm<LoginDialog>(d =>
            {
                var edits = Ui.All<TextEdit>(d).ToDictionary(t => t.Name);
                // The dialog is filled from the incoming ref user ("bob"); OK writes the edited
                // user and password back through the refs.
                shownUser = edits["txtUserName"].Text;
                edits["txtUserName"].Text = "alice";
                edits["txtPassword"].Text = "pw1";
                Ui.Press(d, "OK");
            });
            Assert.True(DialogTools.PromptCredentials("Sign in", ref user, ref password));
            Assert.Equal(("bob", "alice", "pw1"), (shownUser, user, password));
            Ui.OnForm<LoginDialog>(d => { Ui.All<TextEdit>(d).First().Text = "eve"; Ui.Press(d, "Cancel"); });
            // A null caption is accepted. On Cancel the refs keep their values, so "eve" typed in
            // the first TextEdit does not reach user.
            Assert.False(DialogTools.PromptCredentials(null, ref user, ref password));
            Assert.Equal("alice", user);

            using (var f = new Form())
            {
                var be = new ButtonEdit { Text = "s3cret" };
                f.Controls.Add(be);
                f.Show();
                // MakePasswordEdit masks the editor with '*' and adds an editor button whose Tag
                // is "passwordClear".
                DialogTools.MakePasswordEdit(be);
                Assert.Equal('*', be.Properties.PasswordChar);
                bool boxShown = false;
                Ui.OnForm<Form>(m => { boxShown = true; Ui.Press(m, "OK"); }, m => m.GetType().Name == "MessageBoxForm");
                // That editor button is located through the Button control whose Tag holds the
                // EditorButton. Clicking it shows a message box and puts the unmasked text on the
                // clipboard.
                Ui.All<Button>(be).Single(b => "passwordClear".Equals((b.Tag as EditorButton)?.Tag)).PerformClick();
                Assert.True(boxShown);
                Assert.Equal("s3cret", Clipboard.GetText());
            }
        }

        [Fact]
        public void FormPositionIsSavedRestoredAndDeleted()
        {
            // Positions are stored under ProductKey()\Forms\<form Name>. Scoped deletes that key,
            // and any parents it had to create, after the test.
            Scoped(Registry.CurrentUser, () =>
            {
                using (var f = new Form { Name = "T3Position", StartPosition = FormStartPosition.Manual, Location = new Point(120, 80), Size = new Size(420, 300) })
                {
                    f.Show();
                    DialogTools.SaveFormPosition(f);
                }
                // A different form with the same Name reads the stored position, which shows the
                // lookup key comes from Name, not from the instance.
                using (var g = new Form { Name = "T3Position" })
                {
                    Assert.True(DialogTools.HasFormPosition(g));
                    DialogTools.RestoreFormPosition(g);
                    Assert.Equal(new Rectangle(120, 80, 420, 300), g.Bounds);
                    Assert.Equal(FormWindowState.Normal, g.WindowState);
                    // DeleteFormPositions reports success, after which no stored position remains
                    // for the name.
                    Assert.True(DialogTools.DeleteFormPositions());
                    Assert.False(DialogTools.HasFormPosition(g));
                }
            }, ProductKey() + "\\Forms\\T3Position");
        }

        [Fact]
        public void WindowHelpersBringToFrontAndReadScaling()
        {
            using (var f = new Form())
            {
                f.Show();
                uint before = 0, after = 0;
                // The same system parameter is read before and after the topmost and
                // bring-to-front calls. Equal readings mean these calls leave it as they found it.
                SystemParametersInfo(0x2000, 0, ref before, 0);
                DialogTools.SetTopMost(f.Handle, true);
                DialogTools.BringToFront(f.Handle, false);
                DialogTools.SetTopMost(f.Handle, false);
                SystemParametersInfo(0x2000, 0, ref after, 0);
                // BringToFront with false must still make this form the foreground window.
                Assert.Equal(f.Handle, GetForegroundWindow());
                Assert.Equal(before, after);
            }
            try
            {
                // The two variables set the vertical resolutions that GetScalingFactor divides:
                // 1350 / 1080 = 1.25.
                Environment.SetEnvironmentVariable("WIN32_VERTRES", "1080");
                Environment.SetEnvironmentVariable("WIN32_DESKTOPVERTRES", "1350");
                Assert.Equal(1.25f, DialogTools.GetScalingFactor());
                // In a caller's own process a device context left held makes the finalizer thread kill it.
                using (var p = Process.Start("csharp", $"-r:\"{typeof(DialogTools).Assembly.Location}\" -e \"Belveza.Forms.DialogTools.GetScalingFactor(); GC.Collect(); GC.WaitForPendingFinalizers();\""))
                {
                    p.WaitForExit();
                    // Exit code 0 shows the child process survived the forced collection and
                    // finalizer run after GetScalingFactor.
                    Assert.Equal(0, p.ExitCode);
                }
            }
            finally
            {
                // The variables are cleared in finally so later tests do not see these
                // resolutions.
                Environment.SetEnvironmentVariable("WIN32_VERTRES", null);
                Environment.SetEnvironmentVariable("WIN32_DESKTOPVERTRES", null);
            }
        }

        [Fact]
        public void CaptureFormAndControlCopyTheirPixels()
        {
            Color green = Color.FromArgb(0, 200, 0), red = Color.FromArgb(200, 0, 0);
            // A borderless form with manual bounds makes the form's pixels line up with the
            // bitmap, with no title bar or frame offset.
            using (var f = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(50, 60, 200, 150), BackColor = green })
            {
                var panel = new Panel { Bounds = new Rectangle(100, 70, 80, 60), BackColor = red };
                f.Controls.Add(panel);
                f.Show();
                // Refresh and DoEvents let the form and panel paint before their pixels are
                // copied.
                f.Refresh();
                Application.DoEvents();
                using (var img = (Bitmap)DialogTools.CaptureForm(f))
                {
                    Assert.Equal(f.Size, img.Size);
                    Assert.Equal(green.ToArgb(), img.GetPixel(20, 20).ToArgb());
                    // Form pixel (140, 100) lies inside the panel, which spans x 100 to 180 and y
                    // 70 to 130, so it must be red. Pixel (20, 20) shows the green form
                    // background.
                    Assert.Equal(red.ToArgb(), img.GetPixel(140, 100).ToArgb());
                }
                using (var img = (Bitmap)DialogTools.CaptureControl(panel))
                {
                    // CaptureControl yields a bitmap the size of the control, so pixel (5, 5) is
                    // panel red.
                    Assert.Equal(panel.Size, img.Size);
                    Assert.Equal(red.ToArgb(), img.GetPixel(5, 5).ToArgb());
                }
            }
        }

        [Fact]
        public void PrintImageProducesANonBlankPage()
        {
            // Printed output is expected as a new PDF in $HOME/PDF; listing the existing files
            // first lets Except pick out only the one this print adds.
            string dir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            var before = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.pdf") : new string[0];
            using (var bmp = new Bitmap(400, 200))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Black);
                DialogTools.PrintImage(bmp, false);
            }
            string pdf = null, pgm = Path.Combine(Path.GetTempPath(), "t3print");
            int dark = 0;
            bool wide = false;
            try
            {
                // The loop polls every 100 ms for up to 100 tries, about 10 seconds. It stops once
                // a converted page shows any dark pixel.
                for (int i = 0; i < 100 && dark == 0; i++)
                {
                    Thread.Sleep(100);
                    pdf = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.pdf").Except(before).FirstOrDefault() : null;
                    if (pdf == null) continue;
                    // pdftoppm renders the page as a 100 x 100 grayscale PGM at pgm + ".pgm".
                    using (var p = Process.Start(new ProcessStartInfo("pdftoppm", $"-scale-to-x 100 -scale-to-y 100 -gray -singlefile \"{pdf}\" \"{pgm}\"") { UseShellExecute = false }))
                        p.WaitForExit();
                    if (!File.Exists(pgm + ".pgm"))
                        continue;
                    // Skip(15) drops the PGM header "P5\n100 100\n255\n", which is 3 + 8 + 4 = 15
                    // bytes, leaving one byte per pixel.
                    var px = File.ReadAllBytes(pgm + ".pgm").Skip(15).ToArray();
                    var at = Enumerable.Range(0, px.Length).Where(i => px[i] < 64).ToList();
                    dark = at.Count;
                    // Pixel index i sits at column i % 100 and row i / 100. More distinct dark
                    // columns than rows means the printed block is wider than tall, like the 400 x
                    // 200 source.
                    wide = at.Select(i => i % 100).Distinct().Count() > at.Select(i => i / 100).Distinct().Count();
                }
                Assert.NotNull(pdf);
                Assert.True(dark > 500, "dark pixels: " + dark);
                Assert.True(wide);
            }
            finally
            {
                // Both the PDF and the PGM are removed even if an assertion fails.
                if (pdf != null) File.Delete(pdf);
                File.Delete(pgm + ".pgm");
            }
        }

        [Fact]
        public void GetActiveXServerPathReadsTheRegisteredServer()
        {
            bool is32 = true;
            // A ProgID with a fresh GUID suffix cannot be registered. The method then returns ""
            // and resets is32 to false, although it came in as true.
            Assert.Equal("", DialogTools.GetActiveXServerPath("T3.NotRegistered." + Guid.NewGuid().ToString("N"), ref is32));
            Assert.False(is32);
            // A quoted LocalServer32 value with trailing arguments comes back unquoted and without
            // "/automation".
            Assert.Equal((@"C:\Program Files\App\srv.exe", false), ServerPath("\"C:\\Program Files\\App\\srv.exe\" /automation", null, null));
        }

        [Fact]
        public void ReplaceControlTabControlAndHasFlag()
        {
            using (var f = new Form { Size = new Size(500, 400) })
            {
                var old = new Panel { Bounds = new Rectangle(30, 40, 120, 60), TabIndex = 7 };
                f.Controls.AddRange(new Control[] { new Button(), old, new Label() });
                var replacement = new Panel();
                // ReplaceControl returns the removed control and puts the replacement at the old
                // one's child index (1), with the same bounds and TabIndex.
                Assert.Same(old, DialogTools.ReplaceControl(old, replacement));
                Assert.Null(old.Parent);
                Assert.Equal(1, f.Controls.GetChildIndex(replacement));
                Assert.Equal(new Rectangle(30, 40, 120, 60), replacement.Bounds);
                Assert.Equal(7, replacement.TabIndex);
                // A control with no parent cannot be replaced, and the call throws
                // ArgumentException.
                Assert.Throws<ArgumentException>(() => DialogTools.ReplaceControl(new Panel(), new Panel()));

                var host = new Panel { Dock = DockStyle.Fill };
                f.Controls.Add(host);
                f.Show();
                // CreateTabControl adds an XtraTabControl to the host with one page per title, and
                // the first page is selected.
                DialogTools.CreateTabControl(new[] { "One", "Two", "Three" }, host);
                var tabs = host.Controls.OfType<XtraTabControl>().Single();
                Assert.Equal("One", tabs.SelectedTabPage.Text);
                Rectangle r = tabs.GetTabRect(1);
                // a left click on the close glyph drawn at the right end of page Two's header
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(tabs, new object[] { new MouseEventArgs(MouseButtons.Left, 1, r.Right - 10, r.Top + r.Height / 2, 0) });
                // A left-button mouse-up on the close glyph removes that page, leaving "One" and
                // "Three".
                Assert.Equal(new[] { "One", "Three" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
            }
            // HasFlag is true only when every bit of the second value is set in the first.
            // AnchorStyles.None has no bits, so it always passes.
            Assert.True(DialogTools.HasFlag(AnchorStyles.Top | AnchorStyles.Left, AnchorStyles.Left));
            Assert.False(DialogTools.HasFlag(AnchorStyles.Top, AnchorStyles.Top | AnchorStyles.Left));
            Assert.True(DialogTools.HasFlag(AnchorStyles.Top, AnchorStyles.None));
            // Values of different enum types are rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => DialogTools.HasFlag(AnchorStyles.Top, DockStyle.Top));
        }

        [Fact]
        public void HelperAssemblyListedInAssembliesXmlIsResolved()
        {
            WithHelper((name, file) =>
            {
                // The XML maps the helper's full name to a file named renamed_<id>.dll, so the
                // file name alone cannot locate the assembly.
                WriteAssembliesXml(name, file);
                // Running the class constructor before Assembly.Load makes the resolver read the
                // assemblies.xml just written.
                RuntimeHelpers.RunClassConstructor(typeof(DialogTools).TypeHandle);
                Assembly loaded = Assembly.Load(name);
                Assert.Equal(name, loaded.FullName);
                Assert.NotNull(loaded.GetType("T3.Helper"));
            });
        }

        [Fact]
        public void DialogToolsAsIDialogToolsShowsTheSameDialogs()
        {
            // The same dialogs are reached through IDialogTools on an instance, including
            // overloads with fewer arguments.
            IDialogTools tools = new DialogTools();
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Rows.Add("alpha");
            table.Rows.Add("beta");
            IDataListDialog list = tools.CreateDataListDialog();
            list.DataSource = table;
            list.DataCaption = "Rows";
            string[] cells = null;
            string caption = null;
            Ui.OnForm<DataListDialog>(d =>
            {
                // The grid's rows, without the new-row placeholder, must list the DataTable's rows
                // in order.
                cells = Ui.All<DataGridView>(d).Single().Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => Convert.ToString(r.Cells[0].Value)).ToArray();
                caption = Ui.All<GroupControl>(d).Single().Text;
                Ui.Press(d, "OK");
            });
            Assert.Equal(DialogResult.OK, list.ShowDialog());
            Assert.Equal(new[] { "alpha", "beta" }, cells);
            Assert.Equal("Rows", caption);

            Ui.OnForm<RadioButtonDialog>(d => { Ui.All<RadioButton>(d).Single(r => r.Text == "b").Checked = true; Ui.Press(d, "OK"); });
            // With -1, -1 for the size, choosing "b" returns index 1.
            Assert.Equal(1, tools.PromptOptions("Pick", new[] { "a", "b" }, -1, -1));
            string text = "x";
            // The two-argument PromptInput opens an InputBox whose MemoEdit text is copied into
            // the ref on OK.
            Ui.OnForm<InputBox>(d => { Ui.All<MemoEdit>(d).Single().Text = "typed"; Ui.Press(d, "OK"); });
            Assert.True(tools.PromptInput("Note", ref text));
            Assert.Equal("typed", text);
            string user = "u", password = "p";
            Ui.OnForm<LoginDialog>(d => Ui.Press(d, "OK"));
            Assert.True(tools.PromptCredentials("Login", ref user, ref password));
            Ui.OnMessageBox("No");
            // Answering No makes the question box return false.
            Assert.False(tools.ShowQuestionBox("Sure?", null, false));
        }

        [Fact]
        public void RestoreFormPositionKeepsTheWindowOnTheWorkingArea()
        {
            string key = ProductKey() + "\\Forms\\T3Clamp";
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            int W = area.Width, H = area.Height;
            // Restore clears the key before writing the given name/value pairs, so each case sees
            // only its own values. It applies them to a fresh form at (10, 20, 300, 200).
            Form Restore(params object[] nameValues)
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
                using (var k = Registry.CurrentUser.CreateSubKey(key))
                    for (int i = 0; i < nameValues.Length; i += 2) k.SetValue((string)nameValues[i], nameValues[i + 1]);
                var f = new Form { Name = "T3Clamp", StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(10, 20, 300, 200) };
                DialogTools.RestoreFormPosition(f);
                return f;
            }
            Scoped(Registry.CurrentUser, () =>
            {
                // past the right or bottom edge: restarts at zero
                Assert.Equal(new Rectangle(0, 0, 300, 200), Restore("X", W + 10, "Y", H + 10, "Width", 300, "Height", 200).Bounds);
                // reaching over the edge: trimmed to end at it
                Assert.Equal(new Rectangle(W - 250, H - 150, 250, 150), Restore("X", W - 250, "Y", H - 150, "Width", 600, "Height", 400).Bounds);
                // wholly left of the area: moved; partly above: kept
                Assert.Equal(new Rectangle(0, -100, 300, 200), Restore("X", -400, "Y", -100, "Width", 300, "Height", 200).Bounds);
                // a value of another type gives zero, a missing one keeps the form's own
                Assert.Equal(new Rectangle(0, 20, 300, 200), Restore("X", "abc", "Width", 300, "Height", 200).Bounds);
                // State holds a FormWindowState name. "Maximized" is applied, and an unknown name
                // such as "Huge" leaves the form Normal.
                Assert.Equal(FormWindowState.Maximized, Restore("State", "Maximized").WindowState);
                Assert.Equal(FormWindowState.Normal, Restore("State", "Huge").WindowState);
            }, key);
        }

        /// <summary>
        /// Row 1: a LocalServer32 starting with "/" is skipped for InprocServer32. Row 2:
        /// LocalServer32 wins over InprocServer32. Row 3: only the Wow6432Node entry exists, so its
        /// quotes are removed and is32 is true. Row 4: the 64-bit entry wins. Row 5: nothing
        /// registered gives "" and false.
        /// </summary>
        [Theory]
        [InlineData("/regserver", "C:\\App\\lib.dll", null, "C:\\App\\lib.dll", false)]
        [InlineData("C:\\App\\srv.exe", "C:\\App\\lib.dll", null, "C:\\App\\srv.exe", false)]
        [InlineData(null, null, "\"C:\\App32\\srv.exe\"", "C:\\App32\\srv.exe", true)]
        [InlineData("C:\\App64\\srv.exe", null, "C:\\App32\\srv.exe", "C:\\App64\\srv.exe", false)]
        [InlineData(null, null, null, "", false)]
        public void GetActiveXServerPathCleansThePathAndReportsBitness(string local, string inproc, string wowLocal, string path, bool is32)
        {
            Assert.Equal((path, is32), ServerPath(local, inproc, wowLocal));
        }

        [Fact]
        public void ResolverMatchesOnlyTheFullNameOfAListedAssembly()
        {
            WithHelper((name, file) =>
            {
                // The class constructor runs before the handler below is added, so that handler
                // receives only names the earlier handlers returned nothing for.
                RuntimeHelpers.RunClassConstructor(typeof(DialogTools).TypeHandle);
                var unresolved = new List<string>();
                ResolveEventHandler after = (s, e) => { unresolved.Add(e.Name); return null; };
                AppDomain.CurrentDomain.AssemblyResolve += after;
                try
                {
                    // The serializers name inserts ".XmlSerializers" after the short name and
                    // keeps the version, culture and key parts.
                    string shortName = name.Split(',')[0], serializers = shortName + ".XmlSerializers" + name.Substring(shortName.Length);
                    // No XML entry yet, so the full name must reach the test's handler and the
                    // load fails.
                    Assert.Throws<FileNotFoundException>(() => Assembly.Load(name));
                    WriteAssembliesXml(shortName, file);
                    // Listing only the short name does not match a request for the full name.
                    Assert.Throws<FileNotFoundException>(() => Assembly.Load(name));
                    WriteAssembliesXml(serializers, file);
                    // Even a listed XmlSerializers name must not resolve to the helper file.
                    Assert.Throws<FileNotFoundException>(() => Assembly.Load(serializers));
                    // Each of the three requests reached the test's handler, exactly in this
                    // order.
                    Assert.Equal(new[] { name, name, serializers }, unresolved.Where(n => n.StartsWith(shortName)).ToArray());
                }
                finally
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= after;
                }
            });
        }

        static string ProductKey()
        {
            // Under a test runner the entry assembly may be absent, so DialogTools' own assembly
            // supplies the company and product.
            Assembly app = Assembly.GetEntryAssembly() ?? typeof(DialogTools).Assembly;
            return $"SOFTWARE\\{app.GetCustomAttribute<AssemblyCompanyAttribute>().Company}\\{app.GetCustomAttribute<AssemblyProductAttribute>().Product}";
        }

        /// <summary>Runs act, then removes the given key trees and the parent keys left empty that did not exist before.</summary>
        static void Scoped(RegistryKey root, Action act, params string[] keys)
        {
            // Parent keys are checked before act runs, so only parents missing at the start can be
            // removed afterwards.
            var missing = keys.SelectMany(Parents).Distinct().Where(p => { using (var k = root.OpenSubKey(p)) return k == null; }).ToList();
            try
            {
                act();
            }
            finally
            {
                foreach (var k in keys) root.DeleteSubKeyTree(k, false);
                // Longer paths go first, so a child parent key is removed before its own parent is
                // checked for emptiness.
                foreach (var p in missing.OrderByDescending(p => p.Length))
                {
                    bool empty;
                    using (var k = root.OpenSubKey(p)) empty = k != null && k.SubKeyCount == 0 && k.ValueCount == 0;
                    if (empty) root.DeleteSubKey(p, false);
                }
            }
        }

        static IEnumerable<string> Parents(string key)
        {
            // Example: "A\B\C" yields "A\B" and then "A". A leading backslash at index 0 ends the
            // loop, and the key itself is never yielded.
            for (int i = key.LastIndexOf('\\'); i > 0; i = key.LastIndexOf('\\', i - 1)) yield return key.Substring(0, i);
        }

        static (string, bool) ServerPath(string local, string inproc, string wowLocal)
        {
            // A fresh ProgID and braced upper-case CLSID keep these entries from clashing with
            // real registrations.
            string progId = "T3.Server" + Guid.NewGuid().ToString("N"), clsid = Guid.NewGuid().ToString("B").ToUpperInvariant();
            string result = null;
            bool is32 = false;
            Scoped(Registry.ClassesRoot, () =>
            {
                // The ProgID's CLSID default value links it to the server keys written below.
                using (var k = Registry.ClassesRoot.CreateSubKey(progId + "\\CLSID")) k.SetValue("", clsid);
                void Server(string key, string value)
                {
                    // A null value writes no key at all, so each theory argument that is null
                    // stands for an absent registration.
                    if (value != null) using (var k = Registry.ClassesRoot.CreateSubKey(key)) k.SetValue("", value);
                }
                Server("CLSID\\" + clsid + "\\LocalServer32", local);
                Server("CLSID\\" + clsid + "\\InprocServer32", inproc);
                Server("Wow6432Node\\CLSID\\" + clsid + "\\LocalServer32", wowLocal);
                result = DialogTools.GetActiveXServerPath(progId, ref is32);
            }, progId, "CLSID\\" + clsid, "Wow6432Node\\CLSID\\" + clsid);
            return (result, is32);
        }

        /// <summary>
        /// The Assemblies folder is resolved as a sibling of the directory that holds the
        /// DialogTools assembly.
        /// </summary>
        static string AssembliesDir => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(DialogTools).Assembly.Location), "..", "Assemblies"));

        static void WriteAssembliesXml(string assemblyName, string fileName)
        {
            // Each call overwrites assemblies.xml with a single entry, replacing whatever was
            // listed before.
            File.WriteAllText(Path.Combine(AssembliesDir, "assemblies.xml"),
                $"<configuration><assemblyitems><assemblyitem><assemblyname>{assemblyName}</assemblyname><filename>{fileName}</filename></assemblyitem></assemblyitems></configuration>");
        }

        /// <summary>Compiles a helper assembly into the Assemblies folder under a file name unlike its own name; removes what it made.</summary>
        static void WithHelper(Action<string, string> act)
        {
            // The helper is compiled under its own name in the temp folder and then moved into the
            // Assemblies folder under the renamed file name.
            string id = Guid.NewGuid().ToString("N"), dir = AssembliesDir, temp = Path.Combine(Path.GetTempPath(), "T3Helper" + id + ".dll");
            string xml = Path.Combine(dir, "assemblies.xml"), file = "renamed_" + id + ".dll";
            bool dirExisted = Directory.Exists(dir);
            // Any existing assemblies.xml is saved so it can be put back afterwards.
            string oldXml = File.Exists(xml) ? File.ReadAllText(xml) : null;
            try
            {
                var options = new CompilerParameters { OutputAssembly = temp, GenerateInMemory = false };
                var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, "[assembly: System.Reflection.AssemblyVersion(\"1.2.3.4\")] namespace T3 { public class Helper { } }");
                Assert.Empty(compiled.Errors);
                Directory.CreateDirectory(dir);
                File.Move(temp, Path.Combine(dir, file));
                act("T3Helper" + id + ", Version=1.2.3.4, Culture=neutral, PublicKeyToken=null", file);
            }
            finally
            {
                File.Delete(temp);
                // The folder is deleted only if this method created it; otherwise only the helper
                // file is removed and the old XML is restored or deleted.
                if (!dirExisted) Directory.Delete(dir, true);
                else
                {
                    File.Delete(Path.Combine(dir, file));
                    if (oldXml != null) File.WriteAllText(xml, oldXml);
                    else File.Delete(xml);
                }
            }
        }
    }
}
