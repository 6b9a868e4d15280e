// Written from its callers (WordDocument's RTF save): a document as RTF in its plainest form.
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace ComponentPro.Word
{
    /// <summary>
    /// Writes the document as RTF: each paragraph a \par (each run's bold and italic as \b or \b0 and \i or \i0, fields as \field,
    /// bookmarks as \bkmkstart and \bkmkend), each
    /// table row a \trowd row with one \cell per cell. Characters beyond ASCII are written as \u escapes, as the stream is ASCII.
    /// </summary>
    internal class RtfDocumentWriter
    {
        private const int CellWidth = 2000; // twips per column

        internal void c_FOB(string fileName, WordDocument document)
        {
            using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.ASCII))
            {
                c_FOB(writer, document);
            }
        }

        internal void c_FOB(TextWriter writer, WordDocument document)
        {
            writer.Write("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Times New Roman;}}\\pard\\plain ");
            foreach (Section section in document.Sections)
                WriteBody(writer, section.Body, false);
            writer.Write("}");
            writer.Flush();
        }

        private void WriteBody(TextWriter writer, Body body, bool inTable)
        {
            foreach (Node node in body.ChildNodes)
            {
                Paragraph paragraph = node as Paragraph;
                if (paragraph != null)
                {
                    // A paragraph the merge removed (IsEmptiedByMerge, left empty) is not written, as in the .doc and .docx writers.
                    if (!paragraph.IsEmptiedByMerge || paragraph.Text != string.Empty)
                        WriteParagraph(writer, paragraph, inTable);
                    continue;
                }
                Table table = node as Table;
                if (table == null)
                    continue;
                foreach (TableRow row in table.Rows)
                {
                    writer.Write("\\trowd");
                    for (int i = 1; i <= row.Cells.Count; i++)
                        writer.Write("\\cellx" + (i * CellWidth));
                    writer.WriteLine();
                    foreach (TableCell cell in row.Cells)
                    {
                        writer.Write("\\pard\\intbl ");
                        WriteBody(writer, cell, true);
                        writer.Write("\\cell ");
                    }
                    writer.WriteLine("\\row");
                }
                writer.Write("\\pard ");
                // A reader takes a table in at the paragraph after it: a body that ends with one ends with a paragraph.
                if (node.NextSibling == null && !inTable)
                    writer.WriteLine("\\par");
            }
        }

        // A paragraph in a cell ends with the \cell that follows it, not with \par, unless more follow.
        // A field (itself a text range) is a \field group: its code in \fldinst, in \fldrslt the items up to its end
        // mark where a separator follows it, else its own text (a merge field's); a field a merge gave its value (c_EWW)
        // is its text alone, as the .doc writer writes it.
        private void WriteParagraph(TextWriter writer, Paragraph paragraph, bool inTable)
        {
            int openFields = 0;
            foreach (Node item in paragraph.ChildNodes)
            {
                Break lineBreak = item as Break;
                if (lineBreak != null && lineBreak.BreakType == BreakType.LineBreak)
                    writer.Write("\\line ");
                WordField field = item as WordField;
                if (field != null && !field.c_EWW)
                {
                    string code = string.IsNullOrEmpty(field.FormattedResult) ? FieldCodes.GetCodeWord(field.FieldType) : field.FormattedResult;
                    writer.Write("{\\field{\\*\\fldinst " + Escape(code) + FormFieldData(field) + "}{\\fldrslt ");
                    if (field.NextSibling is FieldMark)
                    {
                        openFields++;
                        // A form field the .doc reader reads (and its fill) holds its result as its own text.
                        if (field.Text != string.Empty)
                            writer.Write(Run(field));
                    }
                    else
                        writer.Write(Run(field) + "}}");
                    continue;
                }
                FieldMark mark = item as FieldMark;
                if (mark != null && mark.Type == FieldMarkType.FieldEnd && openFields > 0)
                {
                    writer.Write("}}");
                    openFields--;
                    continue;
                }
                Picture picture = item as Picture;
                if (picture != null && picture.ImageBytes != null)
                    writer.Write(Pict(picture));
                BookmarkStart start = item as BookmarkStart;
                if (start != null)
                    writer.Write("{\\*\\bkmkstart " + Escape(start.Name) + "}");
                BookmarkEnd end = item as BookmarkEnd;
                if (end != null)
                    writer.Write("{\\*\\bkmkend " + Escape(end.Name) + "}");
                TextRange range = item as TextRange;
                if (range == null)
                    continue;
                writer.Write(Run(range));
            }
            for (; openFields > 0; openFields--)
                writer.Write("}}");
            if (!inTable || paragraph.NextSibling != null)
                writer.WriteLine("\\par");
        }

        // A text or drop-down form field's data (its kind, name, a drop-down's selected index and items), which the
        // RTF reader reads back into a form field.
        private static string FormFieldData(WordField field)
        {
            DropDownFormField dropDown = field as DropDownFormField;
            if (!(field is TextFormField) && dropDown == null)
                return string.Empty;
            StringBuilder data = new StringBuilder(" {\\*\\formfield{\\fftype" + (dropDown != null ? "2\\ffres" + dropDown.DropDownSelectedIndex : "0"));
            data.Append("{\\*\\ffname " + Escape(((FormField)field).Name) + "}");
            for (int i = 0; dropDown != null && i < dropDown.DropDownItems.Count; i++)
                data.Append("{\\*\\ffl " + Escape(dropDown.DropDownItems[i].Text) + "}");
            return data.Append("}}").ToString();
        }

        // A picture is a \pict group of its bytes as they are, in hex, with its width and height (points) as goal sizes
        // in twips and its scales. The blip is the one the .doc writer picks: PNG for a lossless bitmap (PNG, BMP, or one
        // made in memory, whose bytes the model keeps as PNG), JPEG for the rest (RTF has no GIF blip: a GIF's bytes
        // stand under it, which LibreOffice and the unit's reader, reading the image from its bytes, show).
        private static string Pict(Picture picture)
        {
            ImageFormat format = picture.RawFormat;
            bool lossless = format != null && (format.Equals(ImageFormat.Png) || format.Equals(ImageFormat.Bmp) || format.Equals(ImageFormat.MemoryBmp));
            return "{\\pict" + (lossless ? "\\pngblip" : "\\jpegblip") + "\\picwgoal" + (int)Math.Round(picture.Width * 20)
                + "\\pichgoal" + (int)Math.Round(picture.Height * 20) + "\\picscalex" + (int)Math.Round(picture.WidthScale)
                + "\\picscaley" + (int)Math.Round(picture.HeightScale) + " " + BitConverter.ToString(picture.ImageBytes).Replace("-", string.Empty) + "}";
        }

        // A run states both toggles: the unit's reader keeps no character state per group, and its tokenizer reads
        // text as one run only after a control word's space.
        private static string Run(TextRange range)
        {
            return (range.CharacterFormat.Bold ? "{\\b" : "{\\b0") + (range.CharacterFormat.Italic ? "\\i " : "\\i0 ")
                + Escape(range.Text) + "}";
        }

        private static string Escape(string text)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                    result.Append('\\').Append(c);
                else if (c == '\t')
                    result.Append("\\tab ");
                else if (c == '\v' || c == '\n')
                    result.Append("\\line ");
                else if (c > 127)
                    result.Append("\\u").Append((short)c).Append('?');
                else
                    result.Append(c);
            }
            return result.ToString();
        }
    }
}
