/*
 * Input settings for CheckForUpdate, which rejects a blank BaseUrl or Product and a null
 * CurrentVersion.
 */
using System;
using System.Collections.Generic;

namespace Belveza.Forms
{
    public class AutoUpdaterOptions
    {
        public string BaseUrl { get; set; } = "";
        public string Product { get; set; } = "";
        public List<string> UpdateChannels { get; set; } = new List<string>();
        public Version CurrentVersion { get; set; }
        public string DownloadDirectory { get; set; }
    }
}
