// Written from their callers (the Word 2010 writer c_JXA's obfuscated and readable parts): the members each part
// calls under a name another part of c_JXA declares the same work under.
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ComponentPro.Word
{
    internal partial class c_JXA
    {
        // Save's steps.

        private void c_BQY(Background background)
        {
            saveBackground(background);
        }

        // The parts of a folder of the source package (charts, ActiveX controls) and the parts they name.
        private void c_LRY(c_TYA package, string relName)
        {
            saveResourceFromRel(package, relName);
        }

        // The body items of a header, footer, comment or note, and one body item.
        private void c_UQY(BodyItemCollection items, bool hasSection)
        {
            body(items, hasSection);
        }

        private void c_QQY(BodyItem item, bool hasSection)
        {
            body(item, hasSection);
        }

        // Records whether the picture is a WMF or another raster image (the content types written for them).
        private void c_TQY(Picture picture)
        {
            checkImageFormat(picture);
        }

        // A table row's properties (tblPrEx and trPr).
        private void setRow(TableRow row)
        {
            SaveRowProperties(row);
        }

        // A border set (the width factor given is the markup's eighths of a point).
        private void c_DUY(BorderCollection borders, int widthFactor)
        {
            setBorders(borders, widthFactor);
        }

        // A cell's or table's margins.
        private void c_JUY(Paddings paddings)
        {
            setTablePaddings(paddings);
        }

        // A table style cell format's vertical alignment.
        private void c_MUY(VerticalAlignment alignment)
        {
            setVerticalAlignment(alignment);
        }

        // Opens the w:ins or w:del of a revised row.
        private void c_GUY(string elementName)
        {
            startRevision(elementName);
        }

        // A relationship element of a header's or footer's relationships part.
        private void c_JRY(MemoryStream stream, string id, string type, string target)
        {
            saveRelationship(stream, id, type, target);
        }

        // A header's or footer's pictures, hyperlinks, linked pictures and embeddings.
        private void c_BRY(MemoryStream stream, Dictionary<string, Picture> pictures)
        {
            saveImageRelations(stream, pictures);
        }

        private void c_CRY(MemoryStream stream, Dictionary<string, string> hyperlinks)
        {
            saveHyperlinkRelations(stream, hyperlinks);
        }

        private void c_DRY(MemoryStream stream, Dictionary<string, string> images)
        {
            saveRelsIds(stream, images);
        }

        private void c_ERY(Dictionary<string, Stream> embeddings)
        {
            saveEmbeddings(embeddings);
        }

        // A kept XML element (a cell's property the reader kept as it found it), positioned on the element.
        private XmlReader getXmlReader(Stream stream)
        {
            return c_OTX(stream);
        }
    }
}
