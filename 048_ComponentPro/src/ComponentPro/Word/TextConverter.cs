// Written from its callers (WordDocument.GetText, SaveTxt and its text open): a document as plain text and plain
// text as a document.
using System.IO;

namespace ComponentPro.Word
{
    /// <summary>
    /// Writes each paragraph of each section as one line, a line break in it as a line end (a table's cells in order, row
    /// by row), and reads each line of a text as one paragraph of a new section.
    /// </summary>
    internal class TextConverter
    {
        internal string GetText(WordDocument document)
        {
            StringWriter writer = new StringWriter();
            Write(writer, document);
            return writer.ToString();
        }

        internal void Write(TextWriter writer, WordDocument document)
        {
            foreach (Section section in document.Sections)
                WriteBody(writer, section.Body);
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
                        writer.WriteLine(paragraph.Text.Replace("\v", writer.NewLine));
                    continue;
                }
                Table table = node as Table;
                if (table != null)
                {
                    foreach (TableRow row in table.Rows)
                        foreach (TableCell cell in row.Cells)
                            WriteBody(writer, cell);
                }
            }
        }

        internal void Read(TextReader reader, WordDocument document)
        {
            Section section = document.AddSection();
            string line;
            while ((line = reader.ReadLine()) != null)
                section.AddParagraph().AppendText(line);
        }
    }
}
