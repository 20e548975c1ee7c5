/*
 * Streams one URL to a file in DestinationDir (the temp folder by default), reports progress
 * through the ActionBase step and progress properties, and stops when m_cancel is set. Execute
 * catches every error and keeps it in LastException. Success is true only when the stream was read
 * to its end without cancelling, and Finished is set in every case.
 */
using System;
using System.IO;
using System.Net;

namespace Belveza.Forms {
	/// <summary>
	/// Downloads one URL into DestinationDir, keeping the URL's file name. A cancelled or failed
	/// download leaves no partial file behind.
	/// </summary>
	public class FileDownloadAction : ActionBase {
		private string m_url;
		private DirectoryInfo m_destinationDir = new DirectoryInfo(Path.GetTempPath());
		private bool m_success = false;
		private Exception m_lastException = null;

		public FileDownloadAction(string url) {
			m_url = url;
		}

		public DirectoryInfo DestinationDir {
			get { return m_destinationDir; }
			set { m_destinationDir = value; }
		}
		public FileInfo DestinationFile {
			// The name comes from the URL path, so ".../files/app.zip?x=1" gives app.zip, and it
			// is computed anew on each read.
			get { return new FileInfo(Path.Combine(m_destinationDir.FullName, Path.GetFileName(new Uri(m_url).LocalPath))); }
		}
		public bool Success {
			get { return m_success; }
		}
		public Exception LastException {
			get { return m_lastException; }
		}

		public override void Execute() {
			FileInfo dest = null;
			bool created = false, complete = false;
			try {
				dest = DestinationFile;
				StepText = "Downloading " + dest.Name;
				HasProgress = true;
				ProgressMax = 100;
				ProgressValue = 0;
				using (WebResponse response = WebRequest.Create(m_url).GetResponse())
				using (Stream input = response.GetResponseStream()) {
					// This is set just before the file is created, so the finally block deletes
					// only a file this call may have written.
					created = true;
					using (FileStream output = dest.Create()) {
						long total = response.ContentLength;
						long done = 0;
						byte[] buffer = new byte[65536];
						int n;
						while (!m_cancel && (n = input.Read(buffer, 0, buffer.Length)) > 0) {
							output.Write(buffer, 0, n);
							done += n;
							if (total > 0) {
								// Percent is taken from bytes, so 32768 of 131072 gives 25;
								// without a known length (ContentLength -1) only the KB count is
								// shown.
								ProgressValue = (int)(done * 100 / total);
								ProgressText = string.Format("{0:N0} of {1:N0} KB", done / 1024, total / 1024);
							} else ProgressText = string.Format("{0:N0} KB", done / 1024);
						}
						complete = !m_cancel;
					}
				}
				m_success = complete;
			} catch (Exception ex) {
				m_lastException = ex;
			} finally {
				try {
					if (created && !complete && File.Exists(dest.FullName)) File.Delete(dest.FullName);
				} catch (Exception ex) {
					// A failed delete is recorded only if no earlier error was.
					if (m_lastException == null) m_lastException = ex;
				}
				Finished = true;
			}
		}
	}
}
