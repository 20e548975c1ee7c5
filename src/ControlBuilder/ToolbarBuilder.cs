/*
 * Wraps one DevExpress Bar so callers can add buttons and drop-down menus without holding the bar.
 * Both calls pass the caption, begin-group flag, tag and icon name unchanged to the bar's
 * AddButton and AddMenu. The bar given to the constructor is used for the builder's whole life.
 */
using DevExpress.XtraBars;

namespace Belveza.Forms.ControlBuilder
{
    /// <summary>
    /// Adds buttons and menus to one bar (see WinFormsExtensions.NewToolbarBuilder).
    /// </summary>
    public class ToolbarBuilder
    {
        private Bar m_bar;

        public ToolbarBuilder(Bar bar)
        {
            m_bar = bar;
        }

        public Bar Bar
        {
            get
            {
                return m_bar;
            }
        }

        public BarButtonItem AddButton(string caption, bool beginGroup = false, string tag = null, string iconName = "auto")
        {
            return m_bar.AddButton(caption, beginGroup, tag, iconName);
        }

        public BarSubItem AddMenu(string caption, bool beginGroup = false, string tag = null, string iconName = "auto")
        {
            return m_bar.AddMenu(caption, beginGroup, tag, iconName);
        }
    }
}
