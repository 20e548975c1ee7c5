using System;
using System.Drawing;

namespace Belveza.Forms {
    public static class OleImageConverter {
        /// <summary>
        /// The picture must hold a bitmap; its handle stays owned by the picture.
        /// </summary>
        public static Image IPictureToImage(stdole.StdPicture picture) {
            return Image.FromHbitmap(new IntPtr(picture.Handle));
        }
    }
}
