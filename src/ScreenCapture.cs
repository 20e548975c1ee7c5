using System;
using System.Drawing;
using System.Windows.Forms;

namespace Belveza.Forms {
    /// <summary>
    /// Copies a window's pixels as they are on screen, so covering windows show in the image.
    /// </summary>
    public class ScreenCapture {
        public Image CaptureWindow(IntPtr handle) {
            Control ctl = Control.FromHandle(handle);
            if (ctl == null) throw new ArgumentException("No control of this process owns the handle.", "handle");
            Rectangle r = ctl.Parent == null ? ctl.Bounds : ctl.Parent.RectangleToScreen(ctl.Bounds);
            Bitmap bmp = new Bitmap(r.Width, r.Height);
            using (Graphics g = Graphics.FromImage(bmp)) {
                g.CopyFromScreen(r.Location, Point.Empty, r.Size);
            }
            return bmp;
        }
    }
}
