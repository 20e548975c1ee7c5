/*
 * Shows a modal form where the user enters a title and description and collects attachment files,
 * then packs them into a temporary zip and posts it as a multipart form to the configured handler
 * URL. The attachment list is a BindingList shared by the list box and the zip builder, so the
 * add, paste and remove buttons change what gets sent. Send runs validation, BuildZip and then
 * PostMultipart in that order, and records the outcome in Result, which the static
 * ShowSupportDialog returns after the form closes. SupportDialogOptions supplies the URL, product,
 * customer and pre-attached files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Belveza.Forms
{
    /// <summary>DevExpress-based dialog for sending a support request (title, description, attachments).</summary>
    public class SupportDialog : XtraForm
    {
        private readonly TextEdit m_txtTitle;
        private readonly MemoEdit m_txtDescription;
        private readonly ListBoxControl m_lstAttachments;
        /// <summary>
        /// Bound as the list box DataSource, so each Add or Remove here shows at once; BuildZip
        /// later reads the same items in list order.
        /// </summary>
        private readonly BindingList<AttachmentItem> m_attachments = new BindingList<AttachmentItem>();
        private readonly SupportDialogOptions m_options;

        /// <summary>
        /// Starts as Cancelled, so closing through Cancel or the window close box reports
        /// Cancelled; a failed send replaces it with Error, and that value stays if the user then
        /// cancels.
        /// </summary>
        public SupportDialogResult Result { get; private set; } = new SupportDialogResult(SupportSendStatus.Cancelled);

        public SupportDialog(SupportDialogOptions options)
        {
            // Null options are rejected here; later members read m_options without checks.
            m_options = options ?? throw new ArgumentNullException(nameof(options));
            Text = "Support request";
            Size = new Size(560, 520);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            // Layout
            var root = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12) };

            // y is the top of the current row, and labels sit 4 pixels lower to line up with the
            // editor. Rows land at 12, 46, 198, 326 and 362 as each block adds its height plus a
            // gap.
            int y = 12;
            root.Controls.Add(new Label { Text = "Title:", Location = new Point(12, y + 4), Size = new Size(90, 16) });
            m_txtTitle = new TextEdit { Location = new Point(110, y), Size = new Size(420, 22) };
            root.Controls.Add(m_txtTitle);
            y += 34;

            root.Controls.Add(new Label { Text = "Description:", Location = new Point(12, y + 4), Size = new Size(90, 16) });
            m_txtDescription = new MemoEdit { Location = new Point(110, y), Size = new Size(420, 140) };
            root.Controls.Add(m_txtDescription);
            y += 152;

            root.Controls.Add(new Label { Text = "Attachments:", Location = new Point(12, y + 4), Size = new Size(90, 16) });
            m_lstAttachments = new ListBoxControl { Location = new Point(110, y), Size = new Size(420, 120), DisplayMember = nameof(AttachmentItem.DisplayName), ValueMember = nameof(AttachmentItem.DisplayName), DataSource = m_attachments };
            root.Controls.Add(m_lstAttachments);
            y += 128;

            var btnAdd = new SimpleButton { Text = "Add file...", Location = new Point(110, y), Size = new Size(110, 24) };
            btnAdd.Click += BtnAddFile_Click;
            root.Controls.Add(btnAdd);

            var btnPaste = new SimpleButton { Text = "Paste screenshot", Location = new Point(226, y), Size = new Size(130, 24) };
            btnPaste.Click += BtnPasteScreenshot_Click;
            root.Controls.Add(btnPaste);

            var btnRemove = new SimpleButton { Text = "Remove", Location = new Point(362, y), Size = new Size(90, 24) };
            btnRemove.Click += BtnRemove_Click;
            root.Controls.Add(btnRemove);
            y += 36;

            var panel = new Panel { Location = new Point(110, y), Size = new Size(420, 30) };
            // Only Cancel carries a DialogResult, so it closes the form by itself; Send has none
            // and keeps the form open until BtnSend_Click closes it on success.
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(256, 0), Size = new Size(80, 26) };
            var btnSend = new SimpleButton { Text = "Send", Location = new Point(342, 0), Size = new Size(78, 26) };
            btnSend.Click += BtnSend_Click;
            panel.Controls.Add(btnCancel);
            panel.Controls.Add(btnSend);
            root.Controls.Add(panel);

            Controls.Add(root);

            // Pre-attached files
            foreach (var f in options.PreAttachedFiles ?? new List<string>())
            {
                if (!string.IsNullOrWhiteSpace(f) && File.Exists(f)) m_attachments.Add(new AttachmentItem(f));
            }
        }

        // ---------------- Show dialog ----------------
        public static SupportDialogResult ShowSupportDialog(IWin32Window owner, SupportDialogOptions options)
        {
            // Result is read before the using block disposes the form.
            using (var dlg = new SupportDialog(options))
            {
                dlg.ShowDialog(owner);
                return dlg.Result;
            }
        }

        // ---------------- Handlers ----------------
        private void BtnAddFile_Click(object sender, EventArgs e)
        {
            using (var ofd = new OpenFileDialog
            {
                Multiselect = true,
                Title = "Select files to attach"
            })
            {
                if (ofd.ShowDialog(this) != DialogResult.OK)
                    return;

                // Each chosen file is added without a duplicate check; name clashes are resolved
                // only when the zip is built.
                foreach (var path in ofd.FileNames)
                    m_attachments.Add(new AttachmentItem(path));
            }
        }

        private void BtnPasteScreenshot_Click(object sender, EventArgs e)
        {
            if (!Clipboard.ContainsImage())
            {
                DialogTools.ShowAlertBox("Clipboard does not contain an image.");
                return;
            }

            using (var img = Clipboard.GetImage())
            {
                var tmpDir = Path.GetTempPath();
                // Milliseconds in the name keep two pastes within the same second from writing to
                // the same file.
                var file = Path.Combine(tmpDir, "Screenshot_" + DateTime.Now.ToString("yyyyMMddHHmmss_fff") + ".png");
                img.Save(file, ImageFormat.Png);
                m_attachments.Add(new AttachmentItem(file));
            }
        }

        private void BtnRemove_Click(object sender, EventArgs e)
        {
            // SelectedItem is the bound AttachmentItem itself; with nothing selected the click
            // does nothing.
            if (!(m_lstAttachments.SelectedItem is AttachmentItem item)) return;
            m_attachments.Remove(item);
        }

        private void BtnSend_Click(object sender, EventArgs e)
        {
            // Only the title is required; the description may be empty, and null is mapped to an
            // empty string below.
            var title = m_txtTitle.Text.Trim();
            if (string.IsNullOrWhiteSpace(title))
            {
                DialogTools.ShowAlertBox("Please enter a title for the support request.");
                return;
            }

            // The timestamp has second resolution; the file is deleted in finally whether the send
            // succeeds or fails.
            var zipPath = Path.Combine(Path.GetTempPath(), "Support_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip");
            try
            {
                Cursor = Cursors.WaitCursor;
                BuildZip(zipPath, title, m_txtDescription.Text ?? "");
                PostMultipart(m_options.HandlerUrl, zipPath, title, m_options.Product, m_options.CustomerName);

                Result = new SupportDialogResult(SupportSendStatus.Sent);
                // Setting DialogResult before Close makes ShowDialog return OK.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // A failure from building the zip, reading an attachment or the HTTP call lands
                // here; the form stays open so the user can retry or cancel.
                Result = new SupportDialogResult(SupportSendStatus.Error, ex.Message);
                DialogTools.ShowAlertBox("Error while sending support request: " + ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
                // Deletion errors are swallowed so they cannot replace the send outcome.
                try { if (File.Exists(zipPath)) File.Delete(zipPath); } catch { }
            }
        }

        // ---------------- ZIP & HTTP ----------------
        private void BuildZip(string zipPath, string title, string description)
        {
            using (var fs = new FileStream(zipPath, FileMode.Create))
            using (var archive = new ZipArchive(fs, ZipArchiveMode.Create))
            {
                // Info.txt
                var info = archive.CreateEntry("Info.txt");
                // Info.txt holds title, product, customer and the UTC time in round-trip "O"
                // format, then a blank line and the free description text.
                using (var w = new StreamWriter(info.Open(), Encoding.UTF8))
                {
                    w.WriteLine("Title: " + title);
                    w.WriteLine("Product: " + m_options.Product);
                    w.WriteLine("Customer: " + m_options.CustomerName);
                    w.WriteLine("Timestamp (UTC): " + DateTime.UtcNow.ToString("O"));
                    w.WriteLine();
                    w.WriteLine(description);
                }

                // Track used entry names
                var usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Info.txt" };

                // Attachments
                foreach (var att in m_attachments)
                {
                    var entryName = MakeUniqueEntryName(att.DisplayName, usedNames);
                    // Attachments are read from disk only now, so a file deleted since it was
                    // added makes this throw and the send fail.
                    archive.CreateEntryFromFile(att.FullPath, entryName, CompressionLevel.Optimal);
                }
            }
        }

        /// <summary>
        /// Keeps the desired name if free; otherwise appends _1, _2 and so on before the extension
        /// until an unused name is found, then records it. Example: with Info.txt and log.txt
        /// already used, a second log.txt becomes log_1.txt, a third becomes log_2.txt, and an
        /// attachment named Info.txt becomes Info_1.txt.
        /// </summary>
        private static string MakeUniqueEntryName(string desiredName, HashSet<string> usedNames)
        {
            var candidate = desiredName;
            var ext = Path.GetExtension(desiredName);
            var baseName = Path.GetFileNameWithoutExtension(desiredName);
            var i = 1;

            while (usedNames.Contains(candidate))
            {
                candidate = baseName + "_" + (i++) + ext;
            }

            usedNames.Add(candidate);
            return candidate;
        }

        private static void PostMultipart(string url, string zipPath, string title, string product, string customerName)
        {
            // The 32 hex digits of the GUID make it unlikely that the boundary appears inside the
            // zip bytes or the text fields.
            var boundary = "----SupportUpload" + Guid.NewGuid().ToString("N");
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            // Timeout is in milliseconds, so 60 seconds.
            req.Timeout = 60000;

            using (var requestStream = req.GetRequestStream())
            {
                // Text fields go first, each as its own part, followed by the single file part
                // named "file".
                WriteFormField(requestStream, boundary, "title", title);
                WriteFormField(requestStream, boundary, "product", product ?? "");
                WriteFormField(requestStream, boundary, "customer", customerName ?? "");

                // File header
                string fileHeader =
                    "--" + boundary + "\r\n" +
                    "Content-Disposition: form-data; name=\"file\"; filename=\"" + Path.GetFileName(zipPath) + "\"\r\n" +
                    "Content-Type: application/zip\r\n\r\n";
                var headerBytes = Encoding.UTF8.GetBytes(fileHeader);
                requestStream.Write(headerBytes, 0, headerBytes.Length);

                // File
                using (var fs = File.OpenRead(zipPath))
                {
                    // The zip is streamed straight into the request rather than loaded into
                    // memory.
                    fs.CopyTo(requestStream);
                }

                // Footer
                var footerBytes = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
                requestStream.Write(footerBytes, 0, footerBytes.Length);
            }

            using (var resp = (HttpWebResponse)req.GetResponse())
            {
                // A status of 400 or above becomes an exception, which BtnSend_Click reports as an
                // Error result.
                if ((int)resp.StatusCode >= 400)
                    throw new Exception("Server returned status " + (int)resp.StatusCode);
            }
        }

        /// <summary>
        /// Writes one multipart part: boundary line, Content-Disposition with the field name, a
        /// blank line, then the value and CRLF, all as UTF-8.
        /// </summary>
        private static void WriteFormField(Stream stream, string boundary, string name, string value)
        {
            string part =
                "--" + boundary + "\r\n" +
                "Content-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" +
                value + "\r\n";
            var bytes = Encoding.UTF8.GetBytes(part);
            stream.Write(bytes, 0, bytes.Length);
        }

        // ---------------- Helper classes ----------------
        private sealed class AttachmentItem
        {
            /// <summary>
            /// Keeps the full path for reading the file and the bare file name for display and for
            /// the zip entry name.
            /// </summary>
            public AttachmentItem(string fullPath)
            {
                FullPath = fullPath;
                DisplayName = Path.GetFileName(fullPath);
            }

            public string FullPath { get; }
            public string DisplayName { get; }
        }
    }

    /// <summary>Options for <see cref="SupportDialog"/>.</summary>
    public class SupportDialogOptions
    {
        /// <summary>URL of the upload handler (multipart POST).</summary>
        public string HandlerUrl { get; set; } = "";
        public string Product { get; set; } = "";
        public string CustomerName { get; set; } = "";
        /// <summary>Files pre-attached to the dialog.</summary>
        public List<string> PreAttachedFiles { get; set; } = new List<string>();
    }

    /// <summary>Result of a <see cref="SupportDialog"/> modal run.</summary>
    public class SupportDialogResult
    {
        /// <summary>
        /// In the shown callers ErrorMessage is set only for Error, carrying the exception message.
        /// </summary>
        public SupportDialogResult(SupportSendStatus status, string errorMessage = null)
        {
            Status = status;
            ErrorMessage = errorMessage;
        }
        public SupportSendStatus Status { get; }
        public string ErrorMessage { get; }
    }

    public enum SupportSendStatus
    {
        Sent,
        Cancelled,
        Error
    }
}
