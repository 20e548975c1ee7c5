/*
 * Immutable outcome of an update check: a status, plus the downloaded file when the download
 * succeeded or an error message when it failed.
 */
using System.IO;

namespace Belveza.Forms
{
    public class AutoUpdaterResult
    {
        public AutoUpdateStatus Status { get; }
        public FileInfo DownloadedFile { get; }
        public string ErrorMessage { get; }

        public AutoUpdaterResult(AutoUpdateStatus status, FileInfo downloadedFile = null, string errorMessage = null)
        {
            Status = status;
            DownloadedFile = downloadedFile;
            ErrorMessage = errorMessage;
        }
    }
}
