/*
 * Extension helpers that find a DevExpress bar in a BarManager by a case-insensitive regular
 * expression on its name, or by exact Tag text, and wrap a tagged bar in a ToolbarBuilder.
 */
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.XtraBars;
using Belveza.Forms.ControlBuilder;

namespace Belveza.Forms
{
    public static class WinFormsExtensions
    {
        public static Bar GetStatusBar(this BarManager bm, string name="status.+")
        {
            return GetBarByRegEx(bm, name);
        }

        public static Bar GetMainBar(this BarManager bm, string name = "main.+")
        {
            return GetBarByRegEx(bm, name);

        }

        /// <summary>
        /// The pattern is unanchored and the first match in Bars order wins; null when none match.
        /// With "main.+", mainMenu matches but a bar named just main does not.
        /// </summary>
        public static Bar GetBarByRegEx(this BarManager bm, string name)
        {
            var rex = new Regex(name, RegexOptions.IgnoreCase);
            var item = bm.Bars.Where(i => rex.IsMatch(i.BarName)).FirstOrDefault();
            return item;
        }

        public static ToolbarBuilder NewToolbarBuilder(this BarManager barManager, string barTag)
        {
            ToolbarBuilder result = null;
            if (barManager != null)
            {
                // Tags are compared by their ToString text, exactly and case-sensitively; a null
                // manager or no match returns null.
                var targetBar = barManager.Bars.Where(i => i.Tag != null && i.Tag.ToString() == barTag).FirstOrDefault();
                if (targetBar != null) result = new ToolbarBuilder(targetBar);
            }
            return result;
        }
    }
}
