/*
 * Shows running processes read from WMI Win32_Process, optionally limited to given executable
 * names and to the current user's processes. The constructor lays out the toolbar, the grid and
 * the footer, and binds the grid to a BindingList of ProcessRow. RefreshList refills that list
 * when the form is first shown, when the all-users box is toggled and when Refresh is clicked.
 * QueryProcesses builds the WQL query and reads each object, resolving the owner through WMI and
 * the bitness through IsWow64Process. Double-clicking a row or pressing Details opens a read-only
 * window with the full command line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Belveza.Forms.Attributes;
using Belveza.Forms.ControlBuilder;

namespace Belveza.Forms
{
    public class ProcessListDialog : XtraForm
    {
        /// <summary>
        /// Longest command line shown in the grid column before it is cut and marked with "...";
        /// the details window shows the whole text.
        /// </summary>
        private const int CommandLinePreviewLength = 120;

        /// <summary>
        /// The filter is stored trimmed, with blanks and case-insensitive duplicates removed; an
        /// empty filter means every process is listed.
        /// </summary>
        private readonly IReadOnlyCollection<string> m_exeNameFilter;
        private readonly GridView m_gridView;
        private readonly CheckEdit m_chkAllUsers;
        /// <summary>
        /// The grid is bound to this list, so clearing it and adding to it update the grid
        /// directly.
        /// </summary>
        private readonly BindingList<ProcessRow> m_rows = new BindingList<ProcessRow>();

        public ProcessListDialog(IEnumerable<string> exeNameFilter)
        {
            m_exeNameFilter = (exeNameFilter ?? Enumerable.Empty<string>())
                .Where(n => !string.IsNullOrWhiteSpace(n))
                .Select(n => n.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            Text = $"Process list";
            Size = new Size(980, 560);
            StartPosition = FormStartPosition.CenterParent;

            var panel = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Fill, Padding = new System.Windows.Forms.Padding(12) };

            var toolbar = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Top, Height = 32 };
            m_chkAllUsers = new CheckEdit { Text = "Show processes from all users", Location = new Point(0, 6), Size = new Size(220, 20) };
            m_chkAllUsers.CheckedChanged += (s, e) => RefreshList();
            toolbar.Controls.Add(m_chkAllUsers);
            var btnRefresh = new SimpleButton { Text = "Refresh", Location = new Point(280, 3), Size = new Size(80, 24) };
            btnRefresh.Click += (s, e) => RefreshList();
            toolbar.Controls.Add(btnRefresh);
            var btnDetails = new SimpleButton { Text = "Details...", Location = new Point(368, 3), Size = new Size(90, 24) };
            btnDetails.Click += (s, e) => ShowDetails();
            toolbar.Controls.Add(btnDetails);

            var footer = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Bottom, Height = 36 };
            // Setting DialogResult lets this button close the modal form without a click handler.
            var btnClose = new SimpleButton { Text = "Close", DialogResult = System.Windows.Forms.DialogResult.OK, Location = new Point(864, 4), Size = new Size(80, 26) };
            footer.Controls.Add(btnClose);

            var builder = new WinFormsControlBuilder();
            var grid = builder.InstallGrid(m_rows, typeof(ProcessRow));
            grid.Dock = System.Windows.Forms.DockStyle.Fill;
            m_gridView = (GridView)grid.MainView;
            // A read-only view leaves double-click free to open the details window instead of
            // starting an edit.
            m_gridView.OptionsBehavior.Editable = false;
            m_gridView.DoubleClick += (s, e) => ShowDetails();

            // WinForms docks the most recently added controls first, so the footer and toolbar
            // take their edges and the grid, added first, fills what remains.
            panel.Controls.Add(grid);
            panel.Controls.Add(toolbar);
            panel.Controls.Add(footer);
            Controls.Add(panel);

            // The first load runs after the form is displayed rather than inside the constructor.
            Shown += (s, e) => RefreshList();
        }

        private void ShowDetails()
        {
            // Does nothing when no row is focused, for example when the list is empty.
            var row = m_gridView.GetFocusedRow() as ProcessRow;
            if (row == null)
                return;

            // Both the window and the memo are disposed once the modal window closes.
            using (var form = new XtraForm { Text = $"{row.ExeName} (PID {row.ProcessId})", Size = new Size(700, 300), StartPosition = FormStartPosition.CenterParent })
            using (var memo = new MemoEdit { Dock = System.Windows.Forms.DockStyle.Fill, ReadOnly = true, Text = row.FullCommandLine })
            {
                form.Controls.Add(memo);
                form.ShowDialog(this);
            }
        }

        private void RefreshList()
        {
            // The query runs on the UI thread, so the form stays unresponsive until it finishes.
            Cursor = Cursors.WaitCursor;
            try
            {
                // The list is cleared before querying, so after an error it stays empty while the
                // alert is shown.
                m_rows.Clear();
                foreach (var row in QueryProcesses(m_exeNameFilter, m_chkAllUsers.Checked))
                    m_rows.Add(row);
            }
            catch (Exception ex)
            {
                DialogTools.ShowAlertBox($"Error while listing processes: {ex.Message}");
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private static List<ProcessRow> QueryProcesses(IReadOnlyCollection<string> exeNameFilter, bool allUsers)
        {
            var result = new List<ProcessRow>();
            var currentUser = Environment.UserName; // user running this process

            // A filter of "a.exe" and "o'x.exe" gives " WHERE Name = 'a.exe' OR Name =
            // 'o''x.exe'"; with no filter there is no WHERE clause.
            var whereClause = exeNameFilter.Count > 0
                ? " WHERE " + string.Join(" OR ", exeNameFilter.Select(name => $"Name = '{EscapeWql(name)}'"))
                : "";
            var query = "SELECT Name, ProcessId, ExecutablePath, CommandLine, WorkingSetSize FROM Win32_Process" + whereClause;

            using (var searcher = new ManagementObjectSearcher(query))
            using (var collection = searcher.Get())
            {
                foreach (ManagementObject obj in collection)
                {
                    using (obj)
                    {
                        var exeName = obj["Name"] as string ?? "";
                        // A missing ProcessId becomes 0.
                        var pid = obj["ProcessId"] != null ? Convert.ToInt32(obj["ProcessId"]) : 0;
                        var imagePath = obj["ExecutablePath"] as string ?? "";
                        var commandLine = obj["CommandLine"] as string ?? "";
                        // Converts bytes to megabytes rounded to one decimal, so 157286400 bytes
                        // becomes 150.0.
                        var memoryMb = obj["WorkingSetSize"] != null ? Math.Round(Convert.ToUInt64(obj["WorkingSetSize"]) / 1024.0 / 1024.0, 1) : 0.0;
                        var owner = GetOwner(obj);

                        // Unless all users are requested, skip processes owned by another user.
                        if (!allUsers && !string.IsNullOrEmpty(owner) && !owner.Equals(currentUser, StringComparison.OrdinalIgnoreCase) && !owner.EndsWith("\\" + currentUser, StringComparison.OrdinalIgnoreCase))
                            continue;

                        result.Add(new ProcessRow
                        {
                            ExeName = exeName,
                            ProcessId = pid,
                            Bitness = GetBitness(pid),
                            UserName = owner,
                            MemoryMB = memoryMb,
                            ImagePath = imagePath,
                            CommandLinePreview = Truncate(commandLine, CommandLinePreviewLength),
                            FullCommandLine = commandLine
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Calls the WMI GetOwner method. An empty user name or any exception yields "(access
        /// denied)", so the returned string is never empty.
        /// </summary>
        private static string GetOwner(ManagementObject processObject)
        {
            try
            {
                using (var owner = processObject.InvokeMethod("GetOwner", null, null))
                {
                    var domain = owner?["Domain"] as string ?? "";
                    var user = owner?["User"] as string ?? "";
                    if (string.IsNullOrEmpty(user))
                        return "(access denied)";
                    return string.IsNullOrEmpty(domain) ? user : $"{domain}\\{user}";
                }
            }
            catch
            {
                return "(access denied)";
            }
        }

        private static string Truncate(string value, int maxLength)
        {
            // Null becomes "" and a value of exactly maxLength is kept. A 130-character line with
            // maxLength 120 returns the first 120 characters plus "...", 123 in all.
            if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
                return value ?? "";
            return value.Substring(0, maxLength) + "...";
        }

        /// <summary>
        /// On a 32-bit OS every process is "x86". On a 64-bit OS a WOW64 process is "x86" and any
        /// other is "x64". A failed call returns "?", and so does a process that cannot be opened
        /// or has already exited, since Process.Handle throws.
        /// </summary>
        private static string GetBitness(int pid)
        {
            if (!Environment.Is64BitOperatingSystem)
                return "x86";

            try
            {
                using (var process = System.Diagnostics.Process.GetProcessById(pid))
                {
                    return NativeMethods.IsWow64Process(process.Handle, out var isWow64) ? (isWow64 ? "x86" : "x64") : "?";
                }
            }
            catch
            {
                return "?";
            }
        }

        private static string EscapeWql(string value)
        {
            // Doubles single quotes before the name is placed inside the quoted literal built in
            // QueryProcesses.
            return value.Replace("'", "''");
        }

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool IsWow64Process(IntPtr hProcess, out bool wow64Process);
        }
    }

    /// <summary>
    /// One grid row per process. FullCommandLine alone has no DataCell attribute; it holds the
    /// untruncated text for the details window.
    /// </summary>
    public class ProcessRow
    {
        [DataCell(Caption = "Process", Width = 110, Rank = 0)]
        public string ExeName { get; set; } = "";
        [DataCell(Caption = "PID", Width = 70, Rank = 1)]
        public int ProcessId { get; set; }
        [DataCell(Caption = "Bitness", Width = 60, Rank = 2)]
        public string Bitness { get; set; } = "";
        [DataCell(Caption = "User", Width = 160, Rank = 3)]
        public string UserName { get; set; } = "";
        [DataCell(Caption = "Memory (MB)", Width = 90, Rank = 4)]
        public double MemoryMB { get; set; }
        [DataCell(Caption = "Image path", Width = 320, Rank = 5)]
        public string ImagePath { get; set; } = "";
        [DataCell(Caption = "Command line", Width = 300, Rank = 6)]
        public string CommandLinePreview { get; set; } = "";
        public string FullCommandLine { get; set; } = "";
    }
}
