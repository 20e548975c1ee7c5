using System;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.Utils;
using System.Reflection;

namespace Belveza.Forms
{
    /// <summary>
    /// Toolbar and popup helpers that add items and take their icons from embedded resources. Icon
    /// lookup never throws when nothing matches; the item simply stays without an image.
    /// </summary>
    public static class DevExpressUtils
    {
        /// <summary>
        /// Ressourcen Assembly in der die img und svg Dateien liegen, wird für die Icons benötugt. Standardmäßig ist dies die Assembly die die Erweiterung aufruft.
        /// </summary>
        public static Assembly RessourceAssembly { get; set; }
        public static BarSubItem AddMenu(this Bar bar, string caption, bool beginGroup = false, string tag = null, string iconName = "auto")
        {
            // An empty tag falls back to the lower-cased caption, so with the default "auto" icon
            // name the caption also picks the icon. A null caption throws here.
            if (string.IsNullOrEmpty(tag)) tag = caption.ToLower();
            var i = new BarSubItem() { Caption = caption, Tag = tag, AllowDrawArrow = DevExpress.Utils.DefaultBoolean.False };
            BarItemLink item = bar.AddItem(i);
            item.BeginGroup = beginGroup;
            // The icon is set after the item is added, so a missing resource still leaves a
            // working menu.
            if (!string.IsNullOrEmpty(iconName)) i.SetIcon(iconName);
            return i;
        }
        public static BarButtonItem AddButton(this Bar bar, string caption, bool beginGroup = false, string tag = null, string iconName = "auto")
        {
            if (string.IsNullOrEmpty(tag)) tag = caption.ToLower();
            var i = new BarButtonItem() { Caption = caption, Tag = tag };
            BarItemLink item = bar.AddItem(i);
            item.BeginGroup = beginGroup;

            if (!string.IsNullOrEmpty(iconName)) i.SetIcon(iconName);
            return i;
        }


        /// <summary>
        /// Unlike AddMenu and AddButton, no tag and no icon are set here; a null or empty caption
        /// becomes "New Item".
        /// </summary>
        public static BarButtonItem AddMenuItem(this PopupMenu popupMenu, string caption = null, bool beginGroup = false)
        {
            var i = new BarButtonItem();
            if (string.IsNullOrEmpty(caption)) caption = "New Item";
            i.Caption = caption;
            var item = new LinkPersistInfo(i, beginGroup);
            popupMenu.LinksPersistInfo.Add(item);
            return i;
        }


        /// <summary>
        /// Setzt ein passendes Icon für das Item. Arbeitet nur mit Icons die in eine Ressource beinhaltet sind, ansonsten wird ohne Fehler kein Icon gesetzt
        /// </summary>
        /// <param name="iconName">Name des Icons. Wenn auto dann wird der Tag verwendet</param>
        public static void SetIcon(this BarItem item, string iconName)
        {
                    if (!string.IsNullOrEmpty(iconName))
                    {
                        var asm = RessourceAssembly;
                        // Without an explicit RessourceAssembly, the assembly that called the
                        // extension is searched, also when it went through AddMenu, AddButton or
                        // a ToolbarBuilder.
                        if (asm == null) asm = new System.Diagnostics.StackTrace().GetFrames().Select(f => f.GetMethod().DeclaringType.Assembly).First(a => a != typeof(DevExpressUtils).Assembly);

                        if (iconName == "auto")
                        {
                            // A null tag yields an empty name, so the pattern then matches the
                            // first svg or png resource of any name.
                            iconName = Convert.ToString(item.Tag);
                        }


                        var asmRess = asm.GetManifestResourceNames();

                        // At least one character must follow the name: "save" matches
                        // "App.Icons.save_16.svg" but not "App.Icons.save.svg".
                        var rex = new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape(iconName) + ".+(\\.svg|\\.png)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        // Resource order decides the pick when several names match.
                        string ressName = asmRess.FirstOrDefault(i => rex.IsMatch(i));
                        
                        if (!string.IsNullOrEmpty(ressName))
                        {
                            using (var s = asm.GetManifestResourceStream(ressName))
                            {
                    
                                if (s != null)
                                {
                                    if (ressName.ToLower().EndsWith(".svg"))
                                    {
                                        item.ImageOptions.SvgImage = DevExpress.Utils.Svg.SvgImage.FromStream(s);
                                        item.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
                                    }
                                    else
                                    {
                                        if (ressName.ToLower().EndsWith(".png"))
                                        {
                                            using (var img = System.Drawing.Image.FromStream(s))
                                                item.ImageOptions.Image = new System.Drawing.Bitmap(img);
                                        }
                                    }
                                    
                                    // Applied whenever a stream exists, even if neither image
                                    // branch set an image.
                                    item.PaintStyle = BarItemPaintStyle.CaptionGlyph;
                                }
                            }
                        }

                    }
                }
    }
}
