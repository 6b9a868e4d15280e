// Written from its callers (WordDocument's HTML save, and the EPub writer EpubWriter, which packs its output): a document
// as an XHTML page in its plainest form.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;

namespace ComponentPro.Word
{
    /// <summary>
    /// Writes the document as UTF-8 XHTML: each paragraph a p element (bold and italic runs as b and i, a hyperlink an a
    /// element, a bookmark an anchor, a picture an img with its bytes in a data URI), each table a table element whose
    /// cells hold their paragraphs.
    /// </summary>
    internal class XhtmlDocumentWriter
    {
        internal void Write(WordDocument document, string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                Write(document, stream);
            }
        }

        internal void Write(WordDocument document, Stream stream)
        {
            StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
            writer.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            writer.WriteLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
            writer.WriteLine("<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><title></title></head>");
            writer.WriteLine("<body>");
            foreach (Section section in document.Sections)
                WriteBody(writer, section.Body);
            writer.WriteLine("</body>");
            writer.WriteLine("</html>");
            writer.Flush();
        }

        private void WriteBody(TextWriter writer, Body body)
        {
            foreach (Node node in body.ChildNodes)
            {
                Paragraph paragraph = node as Paragraph;
                if (paragraph != null)
                {
                    // A paragraph the merge removed (IsEmptiedByMerge, left empty) is not written, as in the .doc and .docx writers.
                    if (!paragraph.IsEmptiedByMerge || paragraph.Text != string.Empty)
                        WriteParagraph(writer, paragraph);
                    continue;
                }
                Table table = node as Table;
                if (table != null)
                {
                    writer.WriteLine("<table border=\"1\">");
                    foreach (TableRow row in table.Rows)
                    {
                        writer.Write("<tr>");
                        foreach (TableCell cell in row.Cells)
                        {
                            writer.Write("<td>");
                            WriteBody(writer, cell);
                            writer.Write("</td>");
                        }
                        writer.WriteLine("</tr>");
                    }
                    writer.WriteLine("</table>");
                }
            }
        }

        private void WriteParagraph(TextWriter writer, Paragraph paragraph)
        {
            writer.Write("<p>");
            // Each field with a separator is open up to its end mark; a hyperlink's result is an a element to its target.
            Stack<bool> fields = new Stack<bool>();
            foreach (Node item in paragraph.ChildNodes)
            {
                WordField field = item as WordField;
                if (field != null && field.NextSibling is FieldMark)
                {
                    fields.Push(field.FieldType == FieldType.FieldHyperlink);
                    if (fields.Peek())
                    {
                        Hyperlink link = new Hyperlink(field);
                        string target = link.Type == HyperlinkType.Bookmark ? "#" + link.BookmarkName : link.Uri ?? link.FilePath;
                        writer.Write("<a href=\"" + WebUtility.HtmlEncode(target) + "\">");
                        continue;
                    }
                }
                FieldMark mark = item as FieldMark;
                if (mark != null && mark.Type == FieldMarkType.FieldEnd && fields.Count > 0 && fields.Pop())
                    writer.Write("</a>");
                BookmarkStart bookmark = item as BookmarkStart;
                if (bookmark != null)
                    writer.Write("<a id=\"" + WebUtility.HtmlEncode(bookmark.Name) + "\" name=\"" + WebUtility.HtmlEncode(bookmark.Name) + "\"></a>");
                Break lineBreak = item as Break;
                if (lineBreak != null && lineBreak.BreakType == BreakType.LineBreak)
                    writer.Write("<br />");
                Picture picture = item as Picture;
                if (picture != null && picture.ImageBytes != null)
                    writer.Write("<img src=\"data:" + MimeType(picture) + ";base64," + Convert.ToBase64String(picture.ImageBytes) + "\" alt=\"\" />");
                TextRange range = item as TextRange;
                if (range == null)
                    continue;
                bool bold = range.CharacterFormat.Bold;
                bool italic = range.CharacterFormat.Italic;
                if (bold) writer.Write("<b>");
                if (italic) writer.Write("<i>");
                writer.Write(WebUtility.HtmlEncode(range.Text));
                if (italic) writer.Write("</i>");
                if (bold) writer.Write("</b>");
            }
            while (fields.Count > 0)
                if (fields.Pop())
                    writer.Write("</a>");
            writer.WriteLine("</p>");
        }

        // The type of the picture's image, as its decoder gives it.
        private static string MimeType(Picture picture)
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
                if (picture.RawFormat != null && codec.FormatID == picture.RawFormat.Guid)
                    return codec.MimeType;
            return "image/png";
        }
    }
}
