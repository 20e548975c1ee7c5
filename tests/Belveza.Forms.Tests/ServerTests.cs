/*
 * Tests the update check, the multi-file download dialog and the support upload dialog against a
 * stub update server rooted in a fresh temp folder. The constructor seeds release files under the
 * stable and beta channels and starts the server, and Dispose stops it and deletes the folder, so
 * xUnit's per-test instance gives each test the same fixture. Each test queues a Ui.OnForm action
 * before calling a blocking dialog method, because the modal dialog only returns once that action
 * presses a button. Upload reads back what the server stored from the one support post.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Xunit;

namespace Belveza.Forms.Tests
{
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// The random suffix keeps each test instance's folder apart from others and from leftovers
        /// of earlier runs.
        /// </summary>
        readonly string m_root = Path.Combine(Path.GetTempPath(), "t4srv_" + Guid.NewGuid().ToString("N"));
        readonly Stubs.UpdateServer m_srv;

        public ServerTests()
        {
            // Names follow version_yyyyMMdd; the second test shows the offered entries take their
            // version and date from this. notes.txt fits no such name and is never offered.
            foreach (var f in new[] { "stable/1.0.0.0_20120101.exe", "stable/1.5.0.0_20121212.exe", "stable/2.0.0.0_20130205.exe", "beta/2.1.0.0_20130410.exe", "beta/notes.txt" })
                File.WriteAllText(Att(f), "bytes of " + f);
            m_srv = new Stubs.UpdateServer(m_root, "Prod");
            m_srv.Start();
        }

        public void Dispose()
        {
            m_srv.Stop();
            Directory.Delete(m_root, true);
        }

        /// <summary>
        /// Creates the parent folders and writes the file only when text is given, so it also
        /// yields a bare path under the root.
        /// </summary>
        string Att(string name, string text = null)
        {
            var path = Path.Combine(m_root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (text != null) File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Both channels are listed, so beta releases compete with stable ones. Downloads go to
        /// root/dl, which the error case checks is never created.
        /// </summary>
        AutoUpdaterOptions Options(string current)
        {
            return new AutoUpdaterOptions
            {
                BaseUrl = m_srv.BaseUrl, Product = "Prod", UpdateChannels = new List<string> { "stable", "beta" },
                CurrentVersion = new Version(current), DownloadDirectory = Path.Combine(m_root, "dl")
            };
        }

        [Fact]
        public void CheckForUpdateDownloadsTheChosenVersion()
        {
            Ui.OnForm<RadioButtonDialog>(f =>
            {
                f.SelectedOptionIndex = 1;
                Ui.Press(f, "OK");
            });
            var r = AutoUpdaterDialog.CheckForUpdate(null, Options("1.5.0.0"));
            Assert.Equal(AutoUpdateStatus.Downloaded, r.Status);
            Assert.Equal(Path.Combine(m_root, "dl", "2.0.0.0_20130205.exe"), r.DownloadedFile.FullName);
            Assert.Equal("bytes of stable/2.0.0.0_20130205.exe", File.ReadAllText(r.DownloadedFile.FullName));
        }

        [Fact]
        public void CheckForUpdateOffersNewerVersionsNewestFirstAndReportsCancelUpToDateError()
        {
            string[] offered = null;
            Ui.OnForm<RadioButtonDialog>(f =>
            {
                // Sorting by Top gives the on-screen order of the radio buttons.
                offered = Ui.All<RadioButton>(f).OrderBy(b => b.Top).Select(b => b.Text).ToArray();
                Ui.Press(f, "Cancel");
            });
            Assert.Equal(AutoUpdateStatus.Cancelled, AutoUpdaterDialog.CheckForUpdate(null, Options("1.5.0.0")).Status);
            Assert.Equal(new[]
            {
                "2.1.0.0 [" + new DateTime(2013, 4, 10).ToShortDateString() + ", beta]",
                "2.0.0.0 [" + new DateTime(2013, 2, 5).ToShortDateString() + ", stable]"
            }, offered);
            Assert.Equal(AutoUpdateStatus.UpToDate, AutoUpdaterDialog.CheckForUpdate(null, Options("2.1.0.0")).Status);
            // With the server down, the next check must fail without leaving a download folder
            // behind.
            m_srv.Stop();
            var r = AutoUpdaterDialog.CheckForUpdate(null, Options("1.0.0.0"));
            Assert.Equal(AutoUpdateStatus.Error, r.Status);
            Assert.False(string.IsNullOrEmpty(r.ErrorMessage));
            Assert.False(Directory.Exists(Path.Combine(m_root, "dl")));
        }

        [Fact]
        public void FileDownloadDialogFetchesEachUrlAndLeavesNoFileForAFailure()
        {
            // Att creates root/dl, and CreateDirectory then adds x inside it.
            var dl = Directory.CreateDirectory(Att("dl/x"));
            var urls = new[] { "beta/2.1.0.0_20130410.exe", "beta/missing.exe", "stable/1.0.0.0_20120101.exe" };
            using (var dlg = StatusDialog.CreateFileDownloadDialog(urls.Select(u => m_srv.BaseUrl + u).ToArray()))
            {
                foreach (FileDownloadAction a in dlg.Actions)
                    a.DestinationDir = dl;
                dlg.ShowDialog();
                var acts = dlg.Actions.Cast<FileDownloadAction>().ToArray();
                // missing.exe is not on the server, so only it fails. The file listing below shows
                // it leaves no partial file.
                Assert.Equal(new[] { true, false, true }, acts.Select(a => a.Success));
                Assert.IsType<WebException>(acts[1].LastException);
                Assert.Equal(100, acts[2].ProgressValue);
            }
            Assert.Equal(new[] { "1.0.0.0_20120101.exe", "2.1.0.0_20130410.exe" }, dl.GetFiles().Select(f => f.Name).OrderBy(n => n));
            Assert.Equal("bytes of beta/2.1.0.0_20130410.exe", File.ReadAllText(Path.Combine(dl.FullName, "2.1.0.0_20130410.exe")));
        }

        SupportDialogOptions Support(params string[] files)
        {
            return new SupportDialogOptions { HandlerUrl = m_srv.SupportUrl, Product = "Prod", CustomerName = "ACME", PreAttachedFiles = files.ToList() };
        }

        static void SetTitle(Form f, string title)
        {
            // MemoEdit derives from TextEdit, so it is excluded to reach the single-line title
            // box.
            Ui.All<TextEdit>(f).First(t => !(t is MemoEdit)).Text = title;
        }

        static void OnAlert(Action seen)
        {
            // Queued from inside a dialog action, so it is already polling when Send raises the
            // message box.
            Ui.OnForm<Form>(m =>
            {
                seen();
                Ui.Press(m, "OK");
            }, m => m.GetType().Name == "MessageBoxForm");
        }

        /// <summary>The single upload's zip entries (name and text) and its fields.txt.</summary>
        Dictionary<string, string> Upload()
        {
            // Single fails the test unless exactly one upload was stored.
            var dir = Directory.GetDirectories(m_srv.UploadsDir).Single();
            var result = new Dictionary<string, string> { ["fields"] = File.ReadAllText(Path.Combine(dir, "fields.txt")) };
            using (var zip = new ZipArchive(File.OpenRead(Directory.GetFiles(dir, "*.zip").Single())))
                foreach (var e in zip.Entries)
                    using (var r = new StreamReader(e.Open()))
                        result[e.FullName] = r.ReadToEnd();
            return result;
        }

        [Fact]
        public void SupportDialogPostsZipWithInfoAndAttachments()
        {
            // The nonexistent file is dropped from the list, which shows only x.txt and y.png.
            // Removing index 1 (y.png) leaves x.txt as the only attachment in the zip.
            var opts = Support(Att("a/x.txt", "text x"), Att("a/y.png", "png y"), Path.Combine(m_root, "missing.txt"));
            string[] listed = null;
            Ui.OnForm<SupportDialog>(f =>
            {
                var list = Ui.All<ListBoxControl>(f).Single();
                listed = list.Items.Cast<object>().Select(list.GetItemText).ToArray();
                list.SelectedIndex = 1;
                Ui.Press(f, "Remove");
                // The surrounding spaces are trimmed, as the fields and Info.txt assertions show.
                SetTitle(f, " Printer broken ");
                Ui.All<MemoEdit>(f).Single().Text = "Line one\r\nLine two";
                Ui.Press(f, "Send");
            });
            Assert.Equal(SupportSendStatus.Sent, SupportDialog.ShowSupportDialog(null, opts).Status);
            Assert.Equal(new[] { "x.txt", "y.png" }, listed);
            var up = Upload();
            Assert.Equal(new[] { "fields", "Info.txt", "x.txt" }, up.Keys);
            Assert.Equal("title: Printer broken\nproduct: Prod\ncustomer: ACME\n", up["fields"]);
            Assert.Equal("text x", up["x.txt"]);
            // Splitting on \n and trimming \r accepts either line ending in Info.txt.
            Assert.Equal(new[] { "Title: Printer broken", "Product: Prod", "Customer: ACME" }, up["Info.txt"].Split('\n').Take(3).Select(l => l.TrimEnd('\r')));
            Assert.Contains("Line one\r\nLine two", up["Info.txt"]);
        }

        [Fact]
        public void SupportDialogRefusesEmptyTitleAndKeepsEntryNamesUnique()
        {
            // The three names clash case-insensitively, so the later ones get a counter before the
            // extension: same.txt, same_1.txt, SAME_2.TXT.
            var opts = Support(Att("a/same.txt", "1"), Att("b/same.txt", "2"), Att("c/SAME.TXT", "3"));
            bool alerted = false, stayed = false;
            Ui.OnForm<SupportDialog>(f =>
            {
                SetTitle(f, "   ");
                OnAlert(() => alerted = true);
                Ui.Press(f, "Send");
                // A blank title must raise an alert while the dialog stays open and nothing
                // reaches the server.
                stayed = f.Visible && !Directory.Exists(m_srv.UploadsDir);
                SetTitle(f, "Same names");
                Ui.Press(f, "Send");
            });
            Assert.Equal(SupportSendStatus.Sent, SupportDialog.ShowSupportDialog(null, opts).Status);
            Assert.True(alerted);
            Assert.True(stayed);
            var up = Upload();
            Assert.Equal(new[] { "1", "2", "3" }, new[] { up["same.txt"], up["same_1.txt"], up["SAME_2.TXT"] });
        }

        [Fact]
        public void SupportDialogReportsCancelAndSendError()
        {
            Ui.OnForm<SupportDialog>(f => Ui.Press(f, "Cancel"));
            Assert.Equal(SupportSendStatus.Cancelled, SupportDialog.ShowSupportDialog(null, Support()).Status);
            // Once the server is stopped, Send alerts and keeps the dialog open. The Cancel after
            // that still reports Error with a message, not Cancelled.
            m_srv.Stop();
            bool alerted = false, stayed = false;
            Ui.OnForm<SupportDialog>(f =>
            {
                SetTitle(f, "Down");
                OnAlert(() => alerted = true);
                Ui.Press(f, "Send");
                stayed = f.Visible;
                Ui.Press(f, "Cancel");
            });
            var r = SupportDialog.ShowSupportDialog(null, Support());
            Assert.Equal(SupportSendStatus.Error, r.Status);
            Assert.False(string.IsNullOrEmpty(r.ErrorMessage));
            Assert.True(alerted);
            Assert.True(stayed);
        }
    }
}
