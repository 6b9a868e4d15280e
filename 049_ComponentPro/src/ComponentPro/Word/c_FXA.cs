// Written from its callers (the OOXML/WordML readers and writers DocxDocumentReader, DocxPartWriter, c_HXA): the XML stream helpers under
// the names they call, joined with GenericInfo, which holds them under readable names.
using System.IO;
using System.Text;
using System.Xml;

namespace ComponentPro.Word
{
    internal class c_FXA : GenericInfo
    {
        // A reader over the whole stream, on its document element.
        internal static XmlReader c_OTX(Stream stream)
        {
            return GetReaderFromStream(stream);
        }

        internal static XmlWriter c_CMY(Stream stream, Encoding encoding)
        {
            return GetWriterFromStream(stream, encoding);
        }

        internal static MemoryStream c_KXM(MemoryStream stream)
        {
            return (MemoryStream)CopyStream(stream);
        }
    }
}
