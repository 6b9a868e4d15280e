// Written from their callers (the relationship writers of the Word 2010 writer DocxDocumentWriter): a relationship id and a
// relationship element, which no part of DocxDocumentWriter holds.
using System.IO;

namespace ComponentPro.Word
{
    internal partial class DocxDocumentWriter
    {
        // The next relationship id: the counter (NextRelationshipId) every other relationship of the document's parts takes its
        // id from (pictures, hyperlinks, headers and footers), so the ids of document.xml.rels never meet.
        private string getNextRelationshipId()
        {
            return NextRelationshipId();
        }

        /// <summary>
        /// Writes one Relationship element into the relationships part open on _writer (the writer over ms); a
        /// hyperlink's target is external.
        /// </summary>
        private void saveRelationship(MemoryStream ms, string id, string type, string target)
        {
            _writer.WriteStartElement("Relationship", "http://schemas.openxmlformats.org/package/2006/relationships");
            _writer.WriteAttributeString("Id", id);
            _writer.WriteAttributeString("Type", type);
            // A part's target is a URI: its folders are separated by slashes (media\image1.jpeg is media/image1.jpeg).
            _writer.WriteAttributeString("Target", type.EndsWith("/hyperlink") ? target : target.Replace('\\', '/'));
            if (type.EndsWith("/hyperlink"))
                _writer.WriteAttributeString("TargetMode", "External");
            _writer.WriteEndElement();
        }
    }
}
