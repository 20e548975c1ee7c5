/*
 * Loads SVG icons embedded as manifest resources in this assembly. GetSvgImage first looks for a
 * resource ending in the exact requested file name. Failing that, it derives a key from the alias
 * table or from the name without its extension and matches "<key>.svg" or "<key>-svgrepo-com.svg".
 * If neither is found it uses a generic task-runners icon.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DevExpress.Utils.Svg;

namespace Belveza.Forms
{
    public static class DataActionIconProvider
    {
        /// <summary>
        /// Maps requested file names to resource keys, ignoring case; it is consulted only when no
        /// resource ends with the exact requested name.
        /// </summary>
        private static readonly IDictionary<string, string> Aliases = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
        {
            ["play.svg"] = "play",
            ["iconmonstr-code-9.svg"] = "codesplitting",
            ["iconmonstr-email-14.svg"] = "email-message-mail-envelope",
            ["gear-maintenance-service-svgrepo-com.svg"] = "gear-maintenance-service",
            ["iconmonstr-check-mark-7.svg"] = "accept-mark-check-tick",
            ["iconmonstr-certificate-14.svg"] = "certificate",
            ["iconmonstr-key-2.svg"] = "keys",
            ["iconmonstr-user-33.svg"] = "user",
            ["iconmonstr-download-18.svg"] = "import-download-arrow",
            ["iconmonstr-cloud-2.svg"] = "cloud-service",
            ["cloud-service-svgrepo-com.svg"] = "cloud-service"
        };

        public static SvgImage GetSvgImage(string imageName)
        {
            // A blank name is resolved like "play.svg", going through the same lookup steps.
            if (string.IsNullOrWhiteSpace(imageName))
                imageName = "play.svg";

            var assembly = typeof(DataActionIconProvider).Assembly;
            // The directory part is dropped, so "icons/Play.svg" searches for resources ending in
            // ".Play.svg".
            var requestedFileName = Path.GetFileName(imageName);
            var exactResource = assembly.GetManifestResourceNames()
                .FirstOrDefault(i => i.EndsWith("." + requestedFileName, System.StringComparison.OrdinalIgnoreCase));

            string key = null;
            // Gives key "keys" for "iconmonstr-key-2.svg", which then matches "...keys.svg" or
            // "...keys-svgrepo-com.svg". An unaliased "foo.png" gives key "foo".
            if (exactResource == null && !Aliases.TryGetValue(requestedFileName, out key))
                key = Path.GetFileNameWithoutExtension(imageName);

            var resourceName = exactResource ?? assembly.GetManifestResourceNames()
                .FirstOrDefault(i => i.EndsWith("." + key + ".svg", System.StringComparison.OrdinalIgnoreCase) ||
                                     i.EndsWith("." + key + "-svgrepo-com.svg", System.StringComparison.OrdinalIgnoreCase));

            // Fallback to a generic icon shipped within this assembly if the named icon is not found.
            if (resourceName == null)
                resourceName = assembly.GetManifestResourceNames()
                    .FirstOrDefault(i => i.EndsWith(".task-runners-svgrepo-com.svg", System.StringComparison.OrdinalIgnoreCase));

            // Returns null when no stream can be opened for the resolved name.
            using (var stream = assembly.GetManifestResourceStream(resourceName))
                return stream == null ? null : SvgImage.FromStream(stream);
        }
    }
}
