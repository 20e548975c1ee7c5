namespace Belveza.Forms
{
    /// <summary>
    /// Outcome of an auto-update check. Cancelled and Error each mean something different for
    /// whether the application keeps running.
    /// </summary>
    public enum AutoUpdateStatus
    {
        /// <summary>No update/download was required, application is running</summary>
        UpToDate,

        /// <summary>New version was downloaded and will be launched when the current application is closed</summary>
        Downloaded,

        /// <summary>custom or automatic cancel by the user, application should be closed</summary>
        Cancelled,

        /// <summary>Some error occured while connecting, downloading or launching the new version</summary>
        Error,
    }
}
