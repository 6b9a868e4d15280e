// Written from their callers (the Word 2010 writer DocxDocumentWriter's obfuscated and readable parts): the members each part
// calls under a name another part of DocxDocumentWriter declares the same work under.
using System.IO;
using System.Xml;

namespace ComponentPro.Word
{
    internal partial class DocxDocumentWriter
    {
        // Records whether the picture is a WMF or another raster image (the content types written for them).
        private void c_TQY(Picture picture)
        {
            checkImageFormat(picture);
        }

        // A kept XML element (a cell's property the reader kept as it found it), positioned on the element.
        private XmlReader getXmlReader(Stream stream)
        {
            return c_OTX(stream);
        }
    }
}
