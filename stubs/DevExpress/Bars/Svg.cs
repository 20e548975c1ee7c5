// Stand-in for DevExpress.Utils.Svg (see README.md, Stand-ins): the SVG document is read and kept,
// not rendered.
using System.IO;
using System.Xml;

namespace DevExpress.Utils.Svg
{
    public class SvgImage
    {
        SvgImage(XmlDocument document) { Document = document; }

        public XmlDocument Document { get; }

        /// <summary>Reads the SVG document; invalid XML throws an XmlException.</summary>
        public static SvgImage FromStream(Stream stream)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(stream);
            return new SvgImage(doc);
        }
    }
}
