/*
 * Exercises the dialogs of Belveza.Forms by showing each one for real and reading its controls.
 * Most tests pass a callback to Ui.OnForm before the call that shows the dialog, because that call
 * blocks until the dialog closes. The callback finds controls by name or type, copies what it
 * reads into captured locals and closes the dialog, usually by pressing a button. The assertions
 * then run after the dialog has returned. Pump keeps the message loop turning while a test waits
 * for worker threads or asynchronous loading, and the process-list and system-info tests rely on
 * /proc, setpriv and registry edits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Xunit;

namespace Belveza.Forms.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Returns the first control of type T with that exact name, in the order Ui.All yields
        /// them, and First throws if none matches.
        /// </summary>
        internal static T Named<T>(Control root, string name) where T : Control
        {
            return Ui.All<T>(root).First(c => c.Name == name);
        }

        /// <summary>Runs the message loop until the condition holds (at most 10 s).</summary>
        internal static bool Pump(Func<bool> done)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Evaluates the condition once more after the loop, so the result is false when the 10
            // s limit ran out first and callers can assert on it.
            return done();
        }

        [Fact]
        public void AboutShowsVersionDateAndLoadedAssemblies()
        {
            string version = null, date = null;
            List<string[]> rows = null;
            Assembly[] loaded = null;
            // Values are only stored here and checked once ShowAbout has returned, so the dialog
            // is already closed when the assertions run.
            Ui.OnForm<AboutDialog>(f =>
            {
                version = Named<LabelControl>(f, "lblVersion").Text;
                date = Named<LabelControl>(f, "lblDate").Text;
                // Assemblies are taken while the dialog is open, so this list matches what the
                // grid was built from.
                loaded = AppDomain.CurrentDomain.GetAssemblies();
                // Each grid row is flattened to an array of cell texts, and Convert.ToString turns
                // a null cell into an empty string.
                rows = Ui.All<DataGridView>(f).Single().Rows.Cast<DataGridViewRow>()
                    .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray()).ToList();
                Ui.Press(f, "OK");
            });
            AboutDialog.ShowAbout();

            var own = typeof(AboutDialog).Assembly;
            Assert.Equal(own.GetName().Version.ToString(), version);
            Assert.Equal(File.GetLastWriteTime(own.Location).ToShortDateString(), date);
            // Both sides are sorted by name, so row order is free but the dialog must list every
            // loaded assembly, one row per assembly, duplicates included.
            Assert.Equal(loaded.Select(a => a.GetName().Name).OrderBy(n => n), rows.Select(r => r[0]).OrderBy(n => n));
            // Columns are expected as name, version, location.
            Assert.Contains(rows, r => r[0] == "Belveza.Forms" && r[1] == own.GetName().Version.ToString() && r[2] == own.Location);
        }

        /// <summary>
        /// Builds rows Id 1..3 with names "A", "B", "C"; for i = 2, Substring(1, 1) gives "B", and
        /// that row is the only one with Checked = true when the column exists.
        /// </summary>
        static DataTable Letters(bool withChecked)
        {
            var dt = new DataTable();
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            if (withChecked) dt.Columns.Add("Checked", typeof(bool));
            foreach (var i in new[] { 1, 2, 3 })
            {
                if (withChecked) dt.Rows.Add(i, "ABC".Substring(i - 1, 1), i == 2);
                else dt.Rows.Add(i, "ABC".Substring(i - 1, 1));
            }
            return dt;
        }

        [Fact]
        public void CheckButtonDialogMirrorsCheckedColumn()
        {
            var dt = Letters(true);
            string[] texts = null;
            bool[] shown = null;
            object[] values = null;
            using (var dlg = new CheckButtonDialog { DisplayMember = "Name", ValueMember = "Id", DataSource = dt })
            {
                Ui.OnForm<CheckButtonDialog>(f =>
                {
                    // Boxes are sorted by their vertical position so indexes follow the on-screen
                    // order, not the order Ui.All returns.
                    var boxes = Ui.All<CheckEdit>(f).OrderBy(c => c.Top).ToList();
                    texts = boxes.Select(b => b.Text).ToArray();
                    shown = boxes.Select(b => b.Checked).ToArray();
                    boxes[2].Checked = true;
                    boxes[1].Checked = false;
                    values = f.SelectedValues;
                    Ui.Press(f, "OK");
                });
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
            }
            Assert.Equal(new[] { "A", "B", "C" }, texts);
            Assert.Equal(new[] { false, true, false }, shown);
            Assert.Equal(new object[] { 3 }, values);
            Assert.Equal(new object[] { false, false, true }, dt.Rows.Cast<DataRow>().Select(r => r["Checked"]));
        }

        [Fact]
        public void CheckButtonDialogOkNeedsSelectionAndValuesKeepDataOrder()
        {
            // Without a Checked column nothing starts selected, so OK begins disabled.
            using (var dlg = new CheckButtonDialog { DisplayMember = "Name", ValueMember = "Id", DataSource = Letters(false) })
            {
                var ok = Ui.All<SimpleButton>(dlg).First(b => b.Text == "OK");
                Assert.False(ok.Enabled);
                dlg.AllowEmptySelection = true;
                Assert.True(ok.Enabled);
                dlg.AllowEmptySelection = false;
                Assert.False(ok.Enabled);
                // Values are handed in as { 3, 1 } but come back as { 1, 3 }, in the row order of
                // the data source.
                dlg.SelectedValues = new object[] { 3, 1 };
                Assert.True(ok.Enabled);
                Assert.Equal(new object[] { 1, 3 }, dlg.SelectedValues);
                dlg.SelectedValues = new object[] { 2 };
                Assert.Equal(new object[] { 2 }, dlg.SelectedValues);
                // An empty selection disables OK again while AllowEmptySelection is false.
                dlg.SelectedValues = new object[0];
                Assert.False(ok.Enabled);
            }
        }

        /// <summary>
        /// Starts a 30 s sleep directly rather than through the shell; with a user id it runs under
        /// setpriv with that uid and gid and no supplementary groups, so the process belongs to
        /// another user.
        /// </summary>
        static Process StartSleep(string asUser)
        {
            var psi = asUser == null ? new ProcessStartInfo("sleep", "30")
                : new ProcessStartInfo("setpriv", "--reuid=" + asUser + " --regid=" + asUser + " --clear-groups sleep 30");
            psi.UseShellExecute = false;
            return Process.Start(psi);
        }

        [Fact]
        public void ProcessListFiltersByExeAndUserAndShowsCommandLine()
        {
            // /proc/self/cmdline holds NUL-separated arguments; the first one ending in ".exe" is
            // the test host, and only its file name is kept.
            var host = Path.GetFileName(File.ReadAllText("/proc/self/cmdline").Split('\0').First(a => a.EndsWith(".exe")));
            int self = Process.GetCurrentProcess().Id;
            var other = StartSleep("65534");
            Process later = null;
            List<int> own = null, all = null, refreshed = null;
            int gridTop = 0;
            string details = null;
            try
            {
                Ui.OnForm<ProcessListDialog>(f =>
                {
                    var grid = Ui.All<DataGridView>(f).Single();
                    gridTop = f.PointToClient(grid.PointToScreen(Point.Empty)).Y;
                    // The PID is read from column index 1 of each row.
                    Func<List<int>> pids = () => grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToInt32(r.Cells[1].Value)).ToList();
                    // The list fills asynchronously, so the test waits until its own process
                    // appears before taking a snapshot.
                    Pump(() => pids().Contains(self));
                    own = pids();
                    // Ticking the single check box widens the list to other users' processes,
                    // which makes the setpriv sleep appear.
                    Ui.All<CheckEdit>(f).Single().Checked = true;
                    Pump(() => pids().Contains(other.Id));
                    all = pids();
                    later = StartSleep(null);
                    Ui.Press(f, "Refresh");
                    Pump(() => pids().Contains(later.Id));
                    refreshed = pids();
                    // Selects this process's row so Details opens for it.
                    grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => Convert.ToInt32(r.Cells[1].Value) == self).Cells[0];
                    // Set up before Details is pressed and matched by a caption ending in "(PID
                    // n)", so only the details window for this process is read and closed.
                    Ui.OnForm<XtraForm>(d =>
                    {
                        details = Ui.All<MemoEdit>(d).Single().Text;
                        d.Close();
                    }, d => d.Text.EndsWith("(PID " + self + ")"));
                    Ui.Press(f, "Details...");
                    Ui.Press(f, "Close");
                });
                // The dialog gets two filter strings, and the asserts expect this test host and
                // the sleep processes in its list.
                using (var dlg = new ProcessListDialog(new[] { host, " sleep " }))
                    dlg.ShowDialog();
            }
            finally
            {
                // Child sleeps are killed whether or not the test failed; later is still null if
                // the failure came before it started.
                other.Kill();
                later?.Kill();
            }
            Assert.Contains(self, own);
            Assert.DoesNotContain(other.Id, own);
            Assert.Contains(other.Id, all);
            Assert.DoesNotContain(later.Id, all);
            Assert.Contains(later.Id, refreshed);
            // The details text must hold the command line, with the host followed by its "--port"
            // argument.
            Assert.Contains(host + " --port", details);
            Assert.InRange(gridTop, 32, 99);
        }

        /// <summary>Runs in an AppDomain whose entry assembly is UpdateServer.exe, as a caller's program would have one.</summary>
        static void SystemInfoInDomain()
        {
            // A fresh upper-case GUID in braces is used as the CLSID so the test keys cannot clash
            // with existing ones.
            var clsid = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            var cwd = Environment.CurrentDirectory;
            var root = Microsoft.Win32.Registry.ClassesRoot;
            // Remembers whether CLSID existed, so the parent key is removed afterwards only if
            // this run created it and left it empty.
            var hadClsid = root.OpenSubKey("CLSID") != null;
            // Uses the output folder as the current directory, so the relative UpdateServer.exe in
            // the server command below names the file there.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Registers a Word.Application entry whose local server is UpdateServer.exe, and the
            // expected row reports that file's ProductVersion as the Word version.
            root.CreateSubKey(@"Word.Application\CLSID").SetValue("", clsid);
            root.CreateSubKey(@"CLSID\" + clsid + @"\LocalServer32").SetValue("", "\"UpdateServer.exe\" /automation");
            var r = new List<string>();
            try
            {
                Ui.OnForm<SystemInfoDialog>(f =>
                {
                    r.Add(Named<Label>(f, "lblVersion").Text);
                    var office = Named<ListView>(f, "lvOfficeApps");
                    // Each Office row becomes "name|version|True/False", where the last part tells
                    // whether the image list holds the row's icon key.
                    r.AddRange(office.Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text + "|" + office.SmallImageList.Images.ContainsKey(i.ImageKey)));
                    r.Add("PATH=" + Named<ListView>(f, "lvEnvironmentVars").Items.Cast<ListViewItem>().Single(i => i.Text == "PATH").SubItems[1].Text);
                    var versions = Named<ListView>(f, "lvVersions").Items.Cast<ListViewItem>();
                    r.Add("dll " + versions.Single(i => i.Text == "Belveza.Forms.dll").SubItems[1].Text);
                    // NPOI.OOXML.dll is expected with the FileVersion read from its file on disk.
                    r.Add("unloaded " + versions.Single(i => i.Text == "NPOI.OOXML.dll").SubItems[1].Text);
                    f.Close();
                });
                SystemInfoDialog.ShowInfo();
            }
            finally
            {
                root.DeleteSubKeyTree("Word.Application", false);
                root.DeleteSubKeyTree(@"CLSID\" + clsid, false);
                // If CLSID is missing, ?. yields null and the comparison is false, so nothing is
                // deleted.
                if (!hadClsid && root.OpenSubKey("CLSID")?.SubKeyCount == 0) root.DeleteSubKey("CLSID", false);
                Environment.CurrentDirectory = cwd;
            }
            // Results go back through AppDomain data because this method runs in the other domain;
            // a string array can cross the boundary.
            AppDomain.CurrentDomain.SetData("r", r.ToArray());
        }

        [Fact]
        public void SystemInfoShowsVersionOfficeAppsEnvironmentAndAssemblies()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            // The new domain shares the test output folder as its base, so UpdateServer.exe and
            // the tested DLLs resolve from there.
            var domain = AppDomain.CreateDomain("sysinfo", null, new AppDomainSetup { ApplicationBase = dir });
            // Running UpdateServer.exe's entry point makes it the entry assembly of the new domain
            // before the dialog is shown.
            domain.ExecuteAssembly(Path.Combine(dir, "UpdateServer.exe"), new string[0]);
            // DoCallBack runs the static method inside the new domain.
            domain.DoCallBack(SystemInfoInDomain);
            var r = (string[])domain.GetData("r");
            Assert.Equal(new[]
            {
                AssemblyName.GetAssemblyName(Path.Combine(dir, "UpdateServer.exe")).Version.ToString(),
                "Microsoft Word|" + FileVersionInfo.GetVersionInfo(Path.Combine(dir, "UpdateServer.exe")).ProductVersion + "|True",
                "PATH=" + Environment.GetEnvironmentVariable("PATH"),
                "dll " + typeof(SystemInfoDialog).Assembly.GetName().Version,
                "unloaded " + FileVersionInfo.GetVersionInfo(Path.Combine(dir, "NPOI.OOXML.dll")).FileVersion
            }, r);
        }

        /// <summary>
        /// Publishes step and progress text, then blocks on Go for up to 10 s, logging start and
        /// end so the test can prove the actions ran one after the other.
        /// </summary>
        class StepAction : ActionBase
        {
            public readonly ManualResetEvent Go = new ManualResetEvent(false);
            public readonly string Name;
            public readonly List<string> Log;
            public StepAction(string name, List<string> log)
            {
                Name = name;
                Log = log;
            }
            public override void Execute()
            {
                Log.Add("start " + Name);
                StepText = Name;
                ProgressText = Name + " 40%";
                ProgressValue = 40;
                // Holding here keeps this step on screen while the callback reads it.
                Go.WaitOne(10000);
                Log.Add("end " + Name);
                Finished = true;
            }
        }

        /// <summary>
        /// Formats the display as "step|progress|value|done/max", for example "one|one 40%|40|0/2".
        /// </summary>
        static string Shown(StatusDialog f)
        {
            var steps = Named<ProgressBarControl>(f, "pbSteps");
            return Named<LabelControl>(f, "lblStepText").Text + "|" + Named<LabelControl>(f, "lblProgressText").Text + "|"
                + Named<ProgressBarControl>(f, "pbProgress").EditValue + "|" + steps.EditValue + "/" + steps.Properties.Maximum;
        }

        [Fact]
        public void StatusDialogRunsActionsInTurnWithProgress()
        {
            var log = new List<string>();
            var acts = new[] { new StepAction("one", log), new StepAction("two", log) };
            var seen = new List<string>();
            Ui.OnForm<StatusDialog>(f =>
            {
                foreach (var a in acts)
                {
                    // Waits until this action's texts are shown, records them, then releases the
                    // action so the next one can start.
                    Pump(() => Shown(f).StartsWith(a.Name + "|" + a.Name));
                    seen.Add(Shown(f));
                    a.Go.Set();
                }
            });
            using (var dlg = new StatusDialog { Actions = acts })
                dlg.ShowDialog();
            // The step bar reads 0/2 during the first action and 1/2 during the second, counting
            // the actions before the current one.
            Assert.Equal(new[] { "one|one 40%|40|0/2", "two|two 40%|40|1/2" }, seen);
            Assert.Equal(new[] { "start one", "end one", "start two", "end two" }, log);
        }

        [Fact]
        public void StatusDialogShowsProgressOfCallersThread()
        {
            var go = new ManualResetEvent(false);
            string seen = null;
            Ui.OnForm<StatusDialog>(f =>
            {
                Pump(() => Shown(f).StartsWith("load|half|50"));
                seen = Shown(f);
                go.Set();
            });
            using (var dlg = new StatusDialog())
            {
                // The dialog is given the caller's thread, which receives the dialog as its
                // argument and reports step 1 of 3 and progress 50 of 100.
                dlg.MainThread = new Thread(o =>
                {
                    ((StatusDialog)o).SetStepInformation("load", 1, 3);
                    ((StatusDialog)o).SetProgressInformation("half", 50, 100);
                    // Blocks until the callback has read the display, so the thread is still
                    // running while the values are checked.
                    go.WaitOne(10000);
                });
                dlg.ShowDialog();
                // Once ShowDialog has returned, the caller's thread must already have finished.
                Assert.False(dlg.MainThread.IsAlive);
            }
            Assert.Equal("load|half|50|1/3", seen);
        }

        /// <summary>
        /// Blocks on the inherited shutdown event for up to 10 s; Woken is true only if the event
        /// was signalled before that.
        /// </summary>
        class WaitingAction : ActionBase
        {
            public bool Started, Woken;
            public override void Execute()
            {
                Started = true;
                Woken = m_shutdownEvent.WaitOne(10000);
                Finished = true;
            }
        }

        [Fact]
        public void StatusDialogCancelWakesTheWaitingActionAndSkipsTheRest()
        {
            var waiting = new WaitingAction();
            var next = new WaitingAction();
            Ui.OnForm<StatusDialog>(f =>
            {
                Pump(() => waiting.Started);
                Ui.Press(f, "Cancel");
            });
            var sw = Stopwatch.StartNew();
            using (var dlg = new StatusDialog { Actions = new ActionBase[] { waiting, next } })
                Assert.Equal(DialogResult.Cancel, dlg.ShowDialog());
            // Finishing in under 8 s shows that Cancel woke the action rather than the 10 s
            // timeout.
            Assert.True(sw.ElapsedMilliseconds < 8000);
            Assert.True(waiting.Cancel);
            Assert.True(waiting.Woken);
            Assert.False(next.Started);
        }

        public string Echo(string s)
        {
            return s + "@" + Thread.CurrentThread.ManagedThreadId;
        }

        [Fact]
        public void ThreadSafePropertySetterWorksFromAWorkerThread()
        {
            using (var form = new Form { Text = "caption" })
            {
                var label = new Label();
                form.Controls.Add(label);
                // Reading Handle creates the window handle, which cross-thread marshalling to the
                // form needs.
                var handle = form.Handle;
                var setter = new ThreadSafePropertySetter(form);
                object echoed = null, text = null, unknown = null, none = null;
                var worker = new Thread(() =>
                {
                    echoed = setter.CallMethod(this, "Echo", new object[] { "hi" });
                    text = setter.GetCtrlProperty(form, "Text");
                    setter.SetCtrlProperty(label, "Text", "set");
                    // An unknown property or method raises nothing here, and the reads that follow
                    // return null.
                    setter.SetObjectProperty(label, "NoSuchProperty", 1);
                    unknown = setter.GetCtrlProperty(label, "NoSuchProperty");
                    none = setter.CallMethod(this, "NoSuchMethod", null);
                });
                worker.Start();
                // Pumping messages while the worker runs lets its marshalled calls run on this
                // thread; a plain Join would block them.
                Assert.True(Pump(() => !worker.IsAlive));
                Assert.Equal("hi@" + Thread.CurrentThread.ManagedThreadId, echoed);
                Assert.Equal("caption", text);
                Assert.Equal("set", label.Text);
                Assert.Null(unknown);
                Assert.Null(none);
            }
        }
    }
}
