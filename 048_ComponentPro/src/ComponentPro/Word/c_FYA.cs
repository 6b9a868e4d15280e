// Written from its callers (WordDocument's HTML save, and the EPub writer c_AYA, which packs its output): a document
// as an XHTML page in its plainest form.
using System.IO;
using System.Net;
using System.Text;

namespace ComponentPro.Word
{
    /// <summary>
    /// Writes the document as UTF-8 XHTML: each paragraph a p element (bold and italic runs as b and i), each table a
    /// table element whose cells hold their paragraphs.
    /// </summary>
    internal class c_FYA
    {
        internal void c_TN0(WordDocument document, string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                c_TN0(document, stream);
            }
        }

        internal void c_TN0(WordDocument document, Stream stream)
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
                    // A paragraph the merge removed (c_KVW, left empty) is not written, as in the .doc and .docx writers.
                    if (!paragraph.c_KVW || paragraph.Text != string.Empty)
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
            foreach (Node item in paragraph.ChildNodes)
            {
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
            writer.WriteLine("</p>");
        }
    }
}
