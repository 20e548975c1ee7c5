/*
 * Checks a web server for newer builds of one product, lets the user pick one, and downloads it.
 * CheckForUpdate validates the options and requests list.php once for each update channel. It
 * keeps the returned file names that parse as "version_yyyyMMdd" and are newer than
 * CurrentVersion, and collects them in a DataTable. It then shows the candidates newest-date-first
 * in a RadioButtonDialog and runs a StatusDialog file download for the chosen URL. Every outcome
 * comes back as an AutoUpdaterResult: Error, UpToDate, Cancelled or Downloaded.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Belveza.Forms
{
    public static class AutoUpdaterDialog
    {
        //Example: 2.0.0.0_20130205.exe
        private static readonly Regex s_versionRegex = new Regex(@"(?<Version>[0-9]+\.[0-9]+\.[0-9]+\.[0-9]+)_(?<DateTime>[0-9]{8})");

        /// <summary>
        /// Argument exceptions are thrown before any request is made. Failures while listing become
        /// an Error result, but exceptions from the dialogs or from creating the directory
        /// propagate to the caller.
        /// </summary>
        public static AutoUpdaterResult CheckForUpdate(IWin32Window owner, AutoUpdaterOptions options)
        {
            if (options == null) throw new ArgumentNullException("options");
            if (String.IsNullOrWhiteSpace(options.BaseUrl)) throw new ArgumentException("BaseUrl must not be empty.", "options");
            if (String.IsNullOrWhiteSpace(options.Product)) throw new ArgumentException("Product must not be empty.", "options");
            if (options.CurrentVersion == null) throw new ArgumentException("CurrentVersion must not be null.", "options");

            var base_url = options.BaseUrl.TrimEnd('/') + "/";

            // Null channels are dropped and the rest are trimmed. If none remain, a single ""
            // entry makes the loop query the root listing once. A whitespace-only channel also
            // trims to "" and is treated as the root, and duplicate channels are queried twice.
            var subdirs = (options.UpdateChannels ?? new System.Collections.Generic.List<string>())
                .Where(c => c != null)
                .Select(c => c.Trim())
                .DefaultIfEmpty("")
                .ToList();

            // FileName and Caption later serve as the dialog's value and display members, and URL
            // is what gets downloaded.
            var available = new DataTable();
            available.Columns.Add("Version", typeof(Version));
            available.Columns.Add("DateTime", typeof(DateTime));
            available.Columns.Add("FileName", typeof(string));
            available.Columns.Add("Caption", typeof(string));
            available.Columns.Add("URL", typeof(string));

            try
            {
                using (WebClient web_client = new WebClient())
                {
                    foreach (var subdir in subdirs)
                    {
                        //Obtain file list from server.
                        var list_url = base_url + "list.php?product=" + Uri.EscapeDataString(options.Product);
                        // The root channel omits the subdir parameter. Product "App" with channel
                        // "beta" gives "list.php?product=App&subdir=beta".
                        if (!String.IsNullOrEmpty(subdir))
                            list_url += "&subdir=" + Uri.EscapeDataString(subdir);

                        // A failed request throws into the outer catch, which discards rows
                        // already gathered from other channels.
                        var file_list = web_client.DownloadString(list_url);
                        // Splitting on '\n' alone leaves '\r' on CRLF lines; the Trim below
                        // removes it.
                        var file_names = file_list.Split(new[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);

                        //Scan file list for valid (matching filename regex) versions
                        foreach (var file_name_raw in file_names)
                        {
                            var file_name = file_name_raw.Trim();
                            if (file_name.Length == 0)
                                continue;

                            var match = s_versionRegex.Match(file_name);
                            if (!match.Success)
                                continue;

                            //Parse version and date from filename
                            var version = new Version(match.Groups["Version"].Value);
                            // An eight-digit value that is not a real date, such as "20131340",
                            // throws FormatException, and the whole check returns Error. So does a
                            // version part too large for an int.
                            var date = DateTime.ParseExact(match.Groups["DateTime"].Value, "yyyyMMdd", null);

                            //Check whether version is newer (only show new versions)
                            if (version.CompareTo(options.CurrentVersion) <= 0)
                                continue;

                            var caption = version + " [" + date.ToShortDateString() + (String.IsNullOrEmpty(subdir) ? "" : ", " + subdir) + "]";
                            var download_url = base_url + (String.IsNullOrEmpty(subdir) ? "" : subdir + "/") + file_name;

                            //Add file to table
                            available.Rows.Add(new object[] {version, date, file_name, caption, download_url});
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return new AutoUpdaterResult(AutoUpdateStatus.Error, null, ex.Message);
            }

            //Check if we have available versions, if not then we can already return
            if (available.Rows.Count == 0)
                return new AutoUpdaterResult(AutoUpdateStatus.UpToDate);

            //Create radio button dialog and sort list of versions
            using (var dialog = new RadioButtonDialog())
            {
                // Orders rows by build date, not by version number. The resulting DataRow array is
                // both the DataSource and the array indexed by the selection below, so the two
                // must stay the same.
                var sorted_rows = available.Select(null, "DateTime DESC");

                dialog.Text = "Download new version";
                dialog.PromptText = dialog.Text;
                dialog.ValueMember = "FileName";
                dialog.DisplayMember = "Caption";
                dialog.DataSource = sorted_rows;

                // Any result other than OK, including closing the window, counts as Cancelled.
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return new AutoUpdaterResult(AutoUpdateStatus.Cancelled);

                //Build and run download action
                var row = sorted_rows[dialog.SelectedOptionIndex];
                var file_url = (string)row["URL"];
                // A single URL is passed in, so Actions[0] is the only download action.
                using (var dlg = StatusDialog.CreateFileDownloadDialog(new[] {file_url}))
                {
                    // Without a DownloadDirectory the download action keeps its own default
                    // destination; CreateDirectory does nothing if the folder already exists.
                    if (!String.IsNullOrWhiteSpace(options.DownloadDirectory))
                    {
                        Directory.CreateDirectory(options.DownloadDirectory);
                        ((FileDownloadAction)dlg.Actions[0]).DestinationDir = new DirectoryInfo(options.DownloadDirectory);
                    }

                    // The dialog's return value is ignored; the outcome is read from the action's
                    // Success flag.
                    dlg.ShowDialog(owner);

                    var download_action = (FileDownloadAction)dlg.Actions[0];
                    // On failure the message may be null if the action recorded no exception.
                    return download_action.Success
                        ? new AutoUpdaterResult(AutoUpdateStatus.Downloaded, downloadedFile: download_action.DestinationFile)
                        : new AutoUpdaterResult(AutoUpdateStatus.Error, errorMessage: download_action.LastException?.Message);
                }
            }
        }
    }
}
