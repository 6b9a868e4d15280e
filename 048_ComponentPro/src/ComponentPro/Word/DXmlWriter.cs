using System;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Drawing;
using System.Drawing.Imaging;

namespace ComponentPro.Word
{
    internal partial class DocxPartWriter
    {
        /// <summary>
        /// Replays XML nodes kept from the loaded document for this format, but only when c_VDZ()
        /// reports that there are any. Only element nodes are written, so comments, whitespace and
        /// text nodes in c_RCZ are dropped from the output.
        /// </summary>
        private void WritePreservedElements(FormatBase format)
        {
            // Output any preserved elements
            if (format.c_VDZ())
            {
                for (int i = 0, iCount = format.c_RCZ.Count; i < iCount; i++)
                {
                    XmlNode node = format.c_RCZ[i];
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        node.WriteTo(c_VGR);
                    }
                }
            }
        }

        private void WriteParagraphItemText(ParagraphItem item)
        {
            // Output each child node
            TextRange range = item as TextRange;
            if (range != null)
            {
                Footnote footnote = null;
                // The owner chain is checked one step at a time, so a range that is not in a
                // paragraph, or a paragraph with no body, is treated as ordinary text and not as a
                // note.
                if (range.OwnerParagraph != null && range.OwnerParagraph.OwnerBody != null)
                {
                    footnote = range.OwnerParagraph.OwnerBody.Owner as Footnote;
                }
                if ((footnote != null && range.Text == '\u0002'.ToString()) || (footnote != null && footnote.IsAutoNumbered && range.PreviousSibling == null && range.OwnerParagraph.PreviousSibling == null))
                {
                    // Endnotes get endnoteRef and every other note type gets footnoteRef. Both are
                    // empty elements, and the method returns at once so the range text is not
                    // written as well.
                    if (footnote.FootnoteType == FootnoteType.Endnote)
                    {
                        c_VGR.WriteStartElement("endnoteRef", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        c_VGR.WriteEndElement();
                        return;
                    }
                    c_VGR.WriteStartElement("footnoteRef", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    c_VGR.WriteEndElement();
                    return;
                }

                WriteTextRange(range);
            }
        }

        /// <summary>
        /// Writes one text range as text elements. When a field result is being written for the
        /// current field, the range is left out altogether. Otherwise line breaks are normalized,
        /// and the text is either written whole or split at the first line break.
        /// </summary>
        private void WriteTextRange(TextRange textRange)
        {
            if (TryWriteFieldResult(textRange))
            {
                return;
            }

            // The c_O3W flag on the character format chooses delText over t for every text piece
            // this range produces.
            bool deleted = textRange.CharacterFormat.c_O3W;
            if (textRange.Text != string.Empty)
            {
                string text = NormalizeLineBreaks(textRange.Text);
                // The text is split at the first carriageReturn, which is the same character that
                // NormalizeLineBreaks puts in place of CR/LF and LF. The part before it is written
                // first.
                int index = text.IndexOf(carriageReturn);
                if (index != -1)
                {
                    // For example, "ab\ncd" is normalized to "ab", carriageReturn, "cd". The index
                    // is 2, so "ab" is written here, and str2 keeps the carriageReturn together
                    // with "cd".
                    string str = text.Substring(0, index);
                    WriteRunText(str, deleted);
                    // runsFollowSplit is true only when another item follows this range in its
                    // paragraph.
                    runsFollowSplit = (textRange.NextSibling == null ? false : true);
                    string str2 = text.Substring(index);
                    if (str2.Length > 0 && c_CB0(textRange))
                    {
                        // The range is remembered in splitRun and the method returns without
                        // writing str2 here.
                        splitRun = textRange;
                        // The remaining text is kept with its normalized line breaks and stored in
                        // splitRun, so it can be emitted later instead of here.
                        textRange.Text = text;
                        return;
                    }
                    // Not split after its paragraph: the rest of the run is written here, its line breaks as breaks.
                    WriteRunText(str2.Replace(carriageReturn, '\v'), deleted);
                }
                else
                {
                    // Text with no line break goes straight on to hyphen and break handling.
                    WriteRunText(text, deleted);
                }
            }
            else
            {
                // Empty text still produces one empty t or delText element, because
                // WriteTextWithBreaks always finishes with a WriteTextElement call.
                WriteTextWithBreaks(string.Empty, deleted);
            }
        }

        /// <summary>
        /// Returns true whenever field updating is on and the current field c_XSW is of an
        /// updatable type. The caller then writes none of the range's own text. The field result is
        /// written only for the range that comes first in its paragraph or right after a FieldMark.
        /// Later ranges of the same result return true and write nothing, so a result split over
        /// several ranges appears only once.
        /// </summary>
        private bool TryWriteFieldResult(TextRange textRange)
        {
            if (!c_U7Q.UpdateFields || c_XSW == null || !IsUpdatableField(c_XSW))
            {
                return false;
            }
            if (textRange.PreviousSibling is FieldMark || textRange.PreviousSibling == null)
            {
                WriteFieldResult(c_XSW.FieldType);
            }
            return true;
        }

        private void WriteFieldResult(FieldType fieldType)
        {
            // Only document-variable fields produce a value. For any other type value stays null
            // and nothing is written.
            string value = null;
            if (fieldType == FieldType.FieldDocVariable)
            {
                // quote is removed from the field value before the variable lookup, so the quoted
                // and unquoted forms of a name find the same variable.
                value = c_U7Q.Variables[c_XSW.FieldValue.Replace(quote, string.Empty)];
            }
            // A variable that is missing from Variables leaves value null, so nothing is written
            // and the field result is empty.
            if (value != null)
            {
                WriteRunText(value, false);
            }
        }

        /// <summary>
        /// Only document-variable fields count as updatable. Every other field type keeps the text
        /// stored in its result ranges.
        /// </summary>
        private bool IsUpdatableField(WordField field)
        {
            if (field.FieldType == FieldType.FieldDocVariable)
            {
                return true;
            }
            return false;
        }

        private void WriteRunText(string text, bool deleted)
        {
            text = text.Replace('\u0002'.ToString(), "");
            WriteTextWithHyphens(text, deleted);
        }

        /// <summary>
        /// Escapes the four XML special characters in a string. A null input gives null. For
        /// example, a&lt;b&amp;c becomes a&amp;lt;b&amp;amp;c.
        /// </summary>
        private string EscapeXml(string text)
        {
            if (text == null)
            {
                return null;
            }

            // "&" must be replaced first. If it came later, the ampersands inside "&quot;", "&gt;"
            // and "&lt;" would be escaped a second time.
            text = text.Replace("&", "&amp;");
            text = text.Replace(quote, "&quot;");
            text = text.Replace(">", "&gt;");
            text = text.Replace("<", "&lt;");

            return text;
        }

        /// <summary>
        /// Splits text at the first of the two hyphen control characters: '\x1e' becomes
        /// noBreakHyphen and '\x1f' becomes softHyphen. It recurses on the rest through WriteHyphen
        /// until no hyphen character is left. Empty text returns at once, which ends the recursion
        /// when a hyphen is the last character.
        /// </summary>
        private void WriteTextWithHyphens(string text, bool deleted)
        {
            if (text.Length == 0)
            {
                return;
            }

            int index1 = text.IndexOf('\x1e');
            int index2 = text.IndexOf('\x1f');
            if (index1 >= 0 || index2 >= 0)
            {
                // The first of the two characters found in the text wins. For example, in
                // "a\x1fb\x1ec" the '\x1e' is at index 3 and the '\x1f' at index 1, so this test
                // fails and the soft hyphen is handled first by the next branch.
                if (index2 == -1 && index1 != -1 || index1 != -1 && index1 < index2)
                {
                    WriteHyphen(index1, text, false, deleted);
                    return;
                }

                if (index1 == -1 && index2 != -1 || index2 != -1 && index2 < index1)
                {
                    WriteHyphen(index2, text, true, deleted);
                }
            }
            else
            {
                WriteTextWithBreaks(text, deleted);
            }
        }

        /// <summary>
        /// Writes the text before startIndex, then the hyphen element, then recurses on the text
        /// after the hyphen character. For "ab\x1fcd" with startIndex 2 it writes t "ab",
        /// softHyphen, and then passes "cd" back to WriteTextWithHyphens.
        /// </summary>
        void WriteHyphen(int startIndex, string text, bool isHyphen, bool deleted)
        {
            // The leading text is written only when it is not empty, so two hyphens in a row
            // produce no empty t element between them.
            string value = text.Substring(0, startIndex);
            if (value.Length > 0)
            {
                WriteTextWithBreaks(value, deleted);
            }

            if (isHyphen)
            {
                c_VGR.WriteStartElement("softHyphen", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                c_VGR.WriteEndElement();
            }
            else
            {
                c_VGR.WriteStartElement("noBreakHyphen", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                c_VGR.WriteEndElement();
            }

            // Length minus 1 minus startIndex is exactly the number of characters after the
            // hyphen. With "ab\x1fcd" and startIndex 2 that is 5 - 1 - 2 = 2, giving "cd".
            text = text.Substring(startIndex + 1, text.Length - 1 - startIndex);
            WriteTextWithHyphens(text, deleted);
        }

        /// <summary>
        /// Turns '\f' into a page break, '\v' into a plain line break and '\t' into a tab element,
        /// and writes the text between them as text elements. For example, "a\tb\vc" gives t "a",
        /// tab, t "b", br, t "c".
        /// </summary>
        private void WriteTextWithBreaks(string text, bool deleted)
        {
            char[] specialChars = new char[] { '\f', '\v', '\t' };
            int startIndex = 0;
            // After each special character the string is cut to the part after it, so startIndex
            // stays 0 and each search starts on the shortened text. In Substring(startIndex,
            // index) the index works as the length of the text before the character.
            for (int index = text.IndexOfAny(specialChars); index != -1; text = text.Substring(index + 1), index = text.IndexOfAny(specialChars))
            {
                string previousText = text.Substring(startIndex, index);
                char specialChar = text[index];

                // Text is written before a special character only when it is not empty, so "\t\t"
                // gives two tabs with no empty t element between them.
                if (previousText != string.Empty)
                {
                    WriteTextElement(previousText, deleted);
                }

                switch (specialChar)
                {
                    case '\f':
                        c_VGR.WriteStartElement("w", "br", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        c_VGR.WriteAttributeString("w", "type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "page");
                        c_VGR.WriteEndElement();
                        break;
                    case '\t':
                        c_VGR.WriteStartElement("w", "tab", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        c_VGR.WriteEndElement();
                        break;
                    case '\v':
                        c_VGR.WriteStartElement("w", "br", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        c_VGR.WriteEndElement();
                        break;
                }
            }

            // The remainder is always written, even when it is empty. So text ending in a special
            // character, or empty input, ends with an empty text element.
            WriteTextElement(text, deleted);
        }

        private void WriteTextElement(string text, bool deleted)
        {
            if (deleted)
            {
                c_VGR.WriteStartElement("delText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            }
            else
            {
                c_VGR.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            }
            // xml:space="preserve" keeps leading, trailing and repeated spaces in the text from
            // being collapsed when the document is read.
            c_VGR.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
            c_VGR.WriteString(text);
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Replaces the platform newline sequence first and any lone line feeds after that, so each
        /// line break becomes one carriageReturn. If they were done the other way round, a CR/LF
        /// pair would leave its CR behind as an extra character.
        /// </summary>
        private string NormalizeLineBreaks(string text)
        {
            char lineFeed = '\n';
            text = text.Replace(Environment.NewLine, carriageReturn.ToString());
            text = text.Replace(lineFeed, carriageReturn);
            return text;
        }
        private string ReplaceControlChars(string text)
        {
            text = text.Replace('\u0001', ' ');
            text = text.Replace('\v', ' ');

            return text;
        }

        /// <summary>
        /// Writes a text box as a w:r holding w:pict, a VML shape, an optional v:fill, a v:textbox
        /// and w:txbxContent with the body items. The five WriteEndElement calls at the end close
        /// txbxContent, textbox, shape, pict and r in that order.
        /// </summary>
        private void WriteTextBox(ParagraphItem item)
        {
            TextBox textBox = item as TextBox;
            c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_MB0(textBox.c_FLW);

            c_VGR.WriteStartElement("pict", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
            // The shape attributes, and the stroke and wrap children that
            // WriteTextBoxShapeAttributes adds, must come before the fill element. The textbox's
            // style or inset attribute must be written before txbxContent opens, because XmlWriter
            // does not accept attributes once child content has started.
            c_VGR.WriteAttributeString("type", "#_x0000_t202");

            WriteTextBoxShapeAttributes(textBox.TextBoxFormat);
            WriteTextBoxFill(textBox);
            c_VGR.WriteStartElement("textbox", "urn:schemas-microsoft-com:vml");
            // A text box that fits its shape to its text gets only the fit style, and its inner
            // margins are not written.
            if (textBox.TextBoxFormat.FitShapeToText)
            {
                WriteTextBoxFitStyle(textBox);
            }
            else
            {
                WriteTextBoxInset(textBox);
            }
            c_VGR.WriteStartElement("txbxContent", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            for (int i = 0, iCount = textBox.Body.c_FTD.Count; i < iCount; i++)
            {
                // Every body item is written except a last item that is an empty paragraph. For
                // example, with three items where the third is a paragraph with no items, only the
                // first two are written.
                if (i != iCount - 1 || //check for empty trailing paragraph and do not output it
                    !(textBox.Body.c_FTD[i] is Paragraph) ||
                    ((textBox.Body.c_FTD[i] as Paragraph).Items.Count != 0))
                {
                    WriteBodyItem(textBox.Body.c_FTD[i], false);
                }
            }
            c_VGR.WriteEndElement();

            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();

            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Converts the four inner margins from points to millimeters, rounds each to three
        /// decimals, and writes them as one inset attribute in the order left, top, right, bottom,
        /// such as "2.54mm,1.27mm,2.54mm,1.27mm". XmlConvert formats the numbers the same way in
        /// every culture, so the decimal separator is always a dot.
        /// </summary>
        private void WriteTextBoxInset(TextBox textBox)
        {
            float leftMargin = (float)UnitsConvertor.Instance.ConvertUnits(textBox.TextBoxFormat.InternalMargin.Left, PrintUnits.Point, PrintUnits.Millimeter);
            if (leftMargin != 0)
            {
                // Rounding removes float noise from the conversion. For example, 2.5399999 becomes
                // 2.54.
                leftMargin = (float)Math.Round(leftMargin, 3);
            }
            float rightMargin = (float)UnitsConvertor.Instance.ConvertUnits(textBox.TextBoxFormat.InternalMargin.Right, PrintUnits.Point, PrintUnits.Millimeter);
            if (rightMargin != 0)
            {
                rightMargin = (float)Math.Round(rightMargin, 3);
            }
            float topMargin = (float)UnitsConvertor.Instance.ConvertUnits(textBox.TextBoxFormat.InternalMargin.Top, PrintUnits.Point, PrintUnits.Millimeter);
            if (topMargin != 0)
            {
                topMargin = (float)Math.Round(topMargin, 3);
            }
            float bottomMargin = (float)UnitsConvertor.Instance.ConvertUnits(textBox.TextBoxFormat.InternalMargin.Bottom, PrintUnits.Point, PrintUnits.Millimeter);
            if (bottomMargin != 0)
            {
                bottomMargin = (float)Math.Round(bottomMargin, 3);
            }
            string insetValue = string.Empty;
            insetValue += XmlConvert.ToString(leftMargin) + "mm,";
            insetValue += XmlConvert.ToString(topMargin) + "mm,";
            insetValue += XmlConvert.ToString(rightMargin) + "mm,";
            insetValue += XmlConvert.ToString(bottomMargin) + "mm";

            c_VGR.WriteAttributeString("inset", insetValue);
        }
        /// <summary>
        /// Writes the style on the v:textbox element. The caller calls this only when
        /// FitShapeToText is true, so the second check here always passes.
        /// </summary>
        private void WriteTextBoxFitStyle(TextBox textBox)
        {
            if (textBox.TextBoxFormat.FitShapeToText)
            {
                c_VGR.WriteAttributeString("style", "mso-fit-shape-to-text:t");
            }
        }
        /// <summary>
        /// Builds the VML shape style and its fill and stroke attributes, then adds stroke and wrap
        /// child elements. Every attribute is written before the first child element, which this
        /// order depends on.
        /// </summary>
        private void WriteTextBoxShapeAttributes(TextBoxFormat format)
        {
            string horizontalOrigin = string.Empty;
            string horizontalAlignment = string.Empty;
            string verticalOrigin = string.Empty;
            string verticalAlignment = string.Empty;

            // A Column horizontal origin and a Paragraph vertical origin are left out. The other
            // enum names are written in lower case, such as Page as page.
            if (format.HorizontalOrigin != HorizontalOrigin.Column)
            {
                horizontalOrigin = format.HorizontalOrigin.ToString().ToLower();
            }

            if (format.VerticalOrigin != VerticalOrigin.Paragraph)
            {
                verticalOrigin = format.VerticalOrigin.ToString().ToLower();
            }

            if (format.HorizontalAlignment != WordHorizontalAlignment.None)
            {
                horizontalAlignment = format.HorizontalAlignment.ToString().ToLower();
            }

            if (format.VerticalAlignment != WordVerticalAlignment.None)
            {
                verticalAlignment = format.VerticalAlignment.ToString().ToLower();
            }

            StringBuilder textBoxStyle = new StringBuilder();
            // Every wrapping style except Inline makes the shape absolutely positioned.
            if (format.TextWrappingStyle != TextWrappingStyle.Inline)
            {
                textBoxStyle.Append("position:absolute;");
            }

            textBoxStyle.Append("margin-left:");
            // ToString uses the current culture, so a decimal comma is turned into a dot. For
            // example, 12,5 becomes 12.5 in the CSS value.
            textBoxStyle.Append(format.HorizontalPosition.ToString().Replace(",", "."));
            textBoxStyle.Append("pt;margin-top:");
            textBoxStyle.Append(format.VerticalPosition.ToString().Replace(",", "."));
            textBoxStyle.Append("pt;width:");
            textBoxStyle.Append(format.Width.ToString().Replace(",", "."));
            textBoxStyle.Append("pt;height:");
            textBoxStyle.Append(format.Height.ToString().Replace(",", "."));
            textBoxStyle.Append("pt;");

            // An explicit c_V4X z-order takes priority. Without one, c_NZW chooses a fixed
            // negative z-index, and when neither applies no z-index is written.
            if (format.c_V4X != 0)
            {
                textBoxStyle.Append("z-index:" + format.c_V4X.ToString() + ";");
            }
            else if (format.c_NZW)
            {
                textBoxStyle.Append("z-index:-251658752;");
            }

            // This first positioning entry has no leading semicolon because the size part, or the
            // z-index, already ends with one. The entries after it bring their own separator.
            if (horizontalOrigin.Length != 0)
            {
                textBoxStyle.Append("mso-position-horizontal-relative:");
                textBoxStyle.Append(horizontalOrigin);
            }

            if (verticalOrigin.Length != 0)
            {
                textBoxStyle.Append(";mso-position-vertical-relative:");
                textBoxStyle.Append(verticalOrigin);
            }

            if (horizontalAlignment.Length != 0)
            {
                textBoxStyle.Append(";mso-position-horizontal:");
                textBoxStyle.Append(horizontalAlignment);
            }

            if (verticalAlignment.Length != 0)
            {
                textBoxStyle.Append(";mso-position-vertical:");
                textBoxStyle.Append(verticalAlignment);
            }

            // When c_E2Y is set, any extra CSS entries kept in CssStyle are appended, each behind
            // a semicolon.
            if (format.c_E2Y)
            {
                foreach (string value in format.CssStyle)
                {
                    textBoxStyle.Append(";" + value);
                }
            }

            c_VGR.WriteAttributeString("style", textBoxStyle.ToString());

            // Only color and gradient fills set fillcolor here. A gradient uses its first color.
            // Color.Empty writes filled="f", so the shape has no fill.
            if (format.FillEfects.Type == BackgroundType.Color || format.FillEfects.Type == BackgroundType.Gradient)
            {
                Color color = Color.Empty;
                if (format.FillEfects.Type == BackgroundType.Gradient)
                {
                    color = format.FillEfects.Gradient.Color1;
                }
                else
                {
                    color = format.FillColor;
                }

                if (color == Color.Empty)
                {
                    c_VGR.WriteAttributeString("filled", "f");
                }
                else
                {
                    c_VGR.WriteAttributeString("fillcolor", "#" + ColorToHex(color));
                }
            }

            if (format.LineColor != Color.Empty)
            {
                c_VGR.WriteAttributeString("strokecolor", "#" + ColorToHex(format.LineColor));
            }

            // A line width of zero or less writes no strokeweight.
            if (format.LineWidth > 0)
            {
                c_VGR.WriteAttributeString("strokeweight", format.LineWidth.ToString().Replace(",", ".") + "pt");
            }

            if (!format.c_T6X)
            {
                c_VGR.WriteAttributeString("allowincell", "urn:schemas-microsoft-com:office:office", "f");
            }

            // With NoLine the shape is not stroked and the stroke child is skipped.
            if (format.NoLine)
            {
                c_VGR.WriteAttributeString("stroked", "f");
            }
            else
            {
                WriteTextBoxStroke(format);
            }
            // Shapes in front of or behind text get no wrap element. Inline maps to none, and any
            // style not listed here maps to square.
            if (format.TextWrappingStyle != TextWrappingStyle.InFrontOfText && format.TextWrappingStyle != TextWrappingStyle.Behind)
            {
                c_VGR.WriteStartElement("wrap", "urn:schemas-microsoft-com:office:word");
                if (format.TextWrappingStyle == TextWrappingStyle.Inline)
                {
                    c_VGR.WriteAttributeString("type", "none");
                }
                else if (format.TextWrappingStyle == TextWrappingStyle.Tight)
                {
                    c_VGR.WriteAttributeString("type", "tight");
                }
                else if (format.TextWrappingStyle == TextWrappingStyle.TopAndBottom)
                {
                    c_VGR.WriteAttributeString("type", "topAndBottom");
                }
                else if (format.TextWrappingStyle == TextWrappingStyle.Through)
                {
                    c_VGR.WriteAttributeString("type", "through");
                }
                else
                {
                    c_VGR.WriteAttributeString("type", "square");
                }

                c_VGR.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the v:fill child of a text box. Fill XML kept from the loaded file takes priority
        /// over the fill effects model. Off and plain color fills write no element, because the
        /// color was already written as the fillcolor attribute.
        /// </summary>
        private void WriteTextBoxFill(TextBox textBox)
        {
            Background fillEffects = textBox.TextBoxFormat.FillEfects;
            if (fillEffects.c_R1Y != null)
            {
                bool isHeaderFooter = false;
                // The fill counts as part of a header or footer only when the text box's paragraph
                // is owned directly by a HeaderFooter.
                if (textBox.OwnerParagraph != null)
                    isHeaderFooter = (textBox.OwnerParagraph.Owner is HeaderFooter) ? true : false;

                WritePreservedTextBoxFill(textBox, isHeaderFooter);
                return;
            }

            if (fillEffects.Type == BackgroundType.Off || fillEffects.Type == BackgroundType.Color)
            {
                return;
            }

            c_VGR.WriteStartElement("fill", "urn:schemas-microsoft-com:vml");
            // A picture or texture fill with no image data (c_T0W is null) still writes an empty
            // v:fill element.
            if ((fillEffects.Type == BackgroundType.Picture || fillEffects.Type == BackgroundType.Texture) && fillEffects.c_T0W != null)
            {
                WriteTextBoxPictureFill(textBox);
            }
            else if (fillEffects.Type == BackgroundType.Gradient)
            {
                WriteGradientFill(textBox.TextBoxFormat.FillEfects.Gradient);
            }
            c_VGR.WriteEndElement();
        }
        /// <summary>
        /// Writes the kept fill node again. If the node has an r:id attribute and image data is
        /// present in c_X5X, the attribute is first set to a new relationship id and the image is
        /// registered under that id. Changing the attribute changes the kept node itself, so that
        /// new id is what WriteTo writes.
        /// </summary>
        private void WritePreservedTextBoxFill(TextBox textBox, bool isHeaderFooter)
        {
            Background fillEfects = textBox.TextBoxFormat.FillEfects;
            XmlAttribute attribute = fillEfects.c_R1Y.Attributes["id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
            // A new id is taken even when the condition below fails and it ends up unused.
            string newRelation = NextRelationshipId();
            if (attribute != null && fillEfects.c_X5X != null)
            {
                attribute.Value = newRelation;
                Picture picture = new Picture(c_U7Q);
                picture.LoadImage(fillEfects.c_X5X);
                if (isHeaderFooter)
                {
                    HeaderFooter hfPart = textBox.OwnerParagraph.Owner as HeaderFooter;
                    c_X1Y(newRelation, hfPart, picture);
                }
                else
                {
                    // Images in the main body are stored in BodyPictures, and images in headers or
                    // footers go through c_X1Y. This keeps each relationship with the part that
                    // uses it.
                    BodyPictures.Add(newRelation, picture);
                }
                c_RMY = true;
            }
            fillEfects.c_R1Y.WriteTo(c_VGR);
        }
        /// <summary>
        /// Loads the fill image, registers it under a new relationship id with the main body or
        /// with the header or footer found by GetTopOwner, and writes r:id and the fill type on the
        /// open v:fill element. If the top owner is neither, the id is still written but the
        /// picture is not registered.
        /// </summary>
        private void WriteTextBoxPictureFill(TextBox textBox)
        {
            Node topParent = GetTopOwner(textBox);
            Background fillEfects = textBox.TextBoxFormat.FillEfects;
            string newId = NextRelationshipId();
            Picture p = new Picture(textBox.Document);
            p.LoadImage(fillEfects.c_T0W);
            c_TQY(p);

            if (topParent is Section)
            {
                BodyPictures.Add(newId, p);
            }
            else if (topParent is HeaderFooter)
            {
                c_X1Y(newId, topParent as HeaderFooter, p);
            }

            c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", newId);
            // A picture is stretched to the shape as a frame, and a texture is repeated as a tile.
            if (fillEfects.Type == BackgroundType.Picture)
            {
                c_VGR.WriteAttributeString("type", "frame");
            }
            else
            {
                c_VGR.WriteAttributeString("type", "tile");
            }
        }
        /// <summary>
        /// Writes the second color and then the gradient settings as attributes of the v:fill
        /// element the caller has open.
        /// </summary>
        private void WriteGradientFill(BackgroundGradient gradient)
        {
            WriteGradientSecondColor(gradient);
            WriteGradientSettings(gradient);
        }
        /// <summary>
        /// Walks up the Owner chain and returns the first Section or HeaderFooter above the node.
        /// The node itself is never tested. If neither is found, it returns the root, or the node
        /// itself when it has no owner.
        /// </summary>
        private Node GetTopOwner(Node node)
        {
            Node currentOwner = node;
            while (currentOwner.Owner != null)
            {
                currentOwner = currentOwner.Owner;
                if (currentOwner is Section || currentOwner is HeaderFooter)
                {
                    return currentOwner;
                }
            }

            return currentOwner;
        }
        /// <summary>
        /// Writes a v:stroke child only when the dash style or the line style maps to a VML value.
        /// It carries only the attributes that mapped.
        /// </summary>
        private void WriteTextBoxStroke(TextBoxFormat format)
        {
            string dashStyle = GetVmlDashStyle(format.LineDashing);
            string lineStyle = GetVmlLineStyle(format.LineStyle);
            if (dashStyle != null || lineStyle != null)
            {
                c_VGR.WriteStartElement("stroke", "urn:schemas-microsoft-com:vml");
                if (dashStyle != null)
                {
                    c_VGR.WriteAttributeString("dashstyle", dashStyle);
                }
                if (lineStyle != null)
                {
                    c_VGR.WriteAttributeString("linestyle", lineStyle);
                }
                c_VGR.WriteEndElement();
            }
        }
        /// <summary>
        /// Maps dash styles to VML dashstyle values. Any style not listed, including solid lines,
        /// returns null so no dashstyle attribute is written.
        /// </summary>
        private string GetVmlDashStyle(DashStyle dashStyle)
        {
            switch (dashStyle)
            {
                case DashStyle.Dot:
                    return "1 1";
                case DashStyle.DashGEL:
                    return "dash";
                case DashStyle.DashDotGEL:
                    return "dashDot";
                case DashStyle.LongDashGEL:
                    return "longDash";
                case DashStyle.LongDashDotGEL:
                    return "longDashDot";
                case DashStyle.LongDashDotDotGEL:
                    return "longDashDotDot";
                default:
                    return null;
            }
        }
        /// <summary>
        /// Maps multi-line border styles to VML linestyle values. Any style not listed returns
        /// null, which leaves the VML default.
        /// </summary>
        private string GetVmlLineStyle(TextBoxLineStyle lineStyle)
        {
            switch (lineStyle)
            {
                case TextBoxLineStyle.Double:
                    return "thinThin";
                case TextBoxLineStyle.ThinThick:
                    return "thinThick";
                case TextBoxLineStyle.ThickThin:
                    return "thickThin";
                case TextBoxLineStyle.Triple:
                    return "thickBetweenThin";
                default:
                    return null;
            }
        }
        /// <summary>
        /// Writes w:background for the page. A color writes w:color. A gradient adds a VML
        /// background with fill settings. A picture or texture with image data adds v:background
        /// and v:fill linked to a picture that is always registered in BodyPictures. Off writes
        /// nothing, and a picture or texture without image data writes an empty w:background.
        /// </summary>
        private void WriteDocumentBackground(Background background)
        {
            if (background.Type != BackgroundType.Off)
            {
                c_VGR.WriteStartElement("background", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                switch (background.Type)
                {
                    case BackgroundType.Color:
                        c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToHex(background.Color));
                        break;
                    case BackgroundType.Gradient:
                        BackgroundGradient gradient = background.Gradient;
                        c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToHex(gradient.Color1));
                        WriteBackgroundGradient(gradient);
                        break;
                    case BackgroundType.Picture:
                    case BackgroundType.Texture:
                        if (background.c_T0W != null)
                        {
                            c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToHex(background.Color));
                            c_VGR.WriteStartElement("background", "urn:schemas-microsoft-com:vml");
                            c_VGR.WriteStartElement("fill", "urn:schemas-microsoft-com:vml");
                            string newId = NextRelationshipId();
                            c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", newId);
                            Picture picture = new Picture(background.Document);
                            picture.LoadImage(background.c_T0W);
                            c_TQY(picture);
                            BodyPictures.Add(newId, picture);
                            c_VGR.WriteAttributeString("title", "urn:schemas-microsoft-com:office:office", "");
                            c_VGR.WriteAttributeString("color2", "#" + ColorToHex(background.Color));
                            // The background color is also written as color2 on the image fill,
                            // and the fill type is frame for a picture and tile for a texture.
                            c_VGR.WriteAttributeString("type", (background.Type == BackgroundType.Picture) ? "frame" : "tile");
                            c_VGR.WriteEndElement();
                            c_VGR.WriteEndElement();
                        }
                        break;
                    default:
                        break;
                }
                c_VGR.WriteEndElement();
            }
        }
        /// <summary>
        /// White as the first color is left out of fillcolor, and the fill child then carries the
        /// second color and the gradient settings.
        /// </summary>
        private void WriteBackgroundGradient(BackgroundGradient gradient)
        {
            c_VGR.WriteStartElement("background", "urn:schemas-microsoft-com:vml");
            if (gradient.Color1 != Color.White)
            {
                c_VGR.WriteAttributeString("fillcolor", "#" + ColorToHex(gradient.Color1));
            }
            c_VGR.WriteStartElement("fill", "urn:schemas-microsoft-com:vml");
            WriteGradientSecondColor(gradient);
            WriteGradientSettings(gradient);
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
        }
        /// <summary>
        /// A white second color writes no color2. A color whose name begins with 'e' is written as
        /// a fill darken or fill lighten expression instead of a hex value.
        /// </summary>
        private void WriteGradientSecondColor(BackgroundGradient gradient)
        {
            if (gradient.Color2 != Color.White)
            {
                int rgb;
                if (gradient.Color2.Name[0] == 'e')
                {
                    // The characters from index 6 on are parsed as hex. For example, "80" gives
                    // 128, and the character at index 5 chooses darken when it is '1' and lighten
                    // otherwise.
                    rgb = Int32.Parse(gradient.Color2.Name.Substring(6), NumberStyles.HexNumber);
                    if (gradient.Color2.Name[5] == '1')
                    {
                        c_VGR.WriteAttributeString("color2", "fill darken(" + rgb + ")");
                    }
                    else
                    {
                        c_VGR.WriteAttributeString("color2", "fill lighten(" + rgb + ")");
                    }
                }
                else
                {
                    c_VGR.WriteAttributeString("color2", "#" + ColorToHex(gradient.Color2));
                }
            }
        }
        /// <summary>
        /// Writes angle, method, focus, type and focus-position attributes for the open v:fill.
        /// Then, for corner gradients and for center gradients shaded down, it adds an o:fill
        /// child, which must come after all the attributes.
        /// </summary>
        private void WriteGradientSettings(BackgroundGradient gradient)
        {
            // Horizontal shading writes no angle. Diagonal-down, from-corner and from-center
            // shading all use -45.
            if (gradient.ShadingStyle != GradientShadingStyle.Horizontal)
            {
                switch (gradient.ShadingStyle)
                {
                    case GradientShadingStyle.Vertical:
                        c_VGR.WriteAttributeString("angle", "-90");
                        break;
                    case GradientShadingStyle.DiagonalUp:
                        c_VGR.WriteAttributeString("angle", "-135");
                        break;
                    case GradientShadingStyle.DiagonalDown:
                    case GradientShadingStyle.FromCorner:
                    case GradientShadingStyle.FromCenter:
                        c_VGR.WriteAttributeString("angle", "-45");
                        break;
                }
            }

            c_VGR.WriteAttributeString("method", "linear sigma");

            // From-corner shading always uses 100% focus, whatever the variant. For other styles
            // the variant chooses the focus, and ShadingDown writes no focus.
            if (gradient.ShadingStyle == GradientShadingStyle.FromCorner)
            {
                c_VGR.WriteAttributeString("focus", "100%");
            }
            else if (gradient.ShadingVariant == GradientShadingVariant.ShadingMiddle)
            {
                c_VGR.WriteAttributeString("focus", "50%");
            }
            else if (gradient.ShadingVariant == GradientShadingVariant.ShadingOut)
            {
                c_VGR.WriteAttributeString("focus", "-50%");
            }
            else if (gradient.ShadingVariant == GradientShadingVariant.ShadingUp)
            {
                c_VGR.WriteAttributeString("focus", "100%");
            }

            if (gradient.ShadingStyle == GradientShadingStyle.FromCenter)
            {
                c_VGR.WriteAttributeString("type", "gradientRadial");
            }
            else
            {
                c_VGR.WriteAttributeString("type", "gradient");
            }

            // For example, FromCorner with ShadingDown writes angle -45, focus 100%, type
            // gradient, focusposition 1 and an empty focussize, and then the o:fill gradientCenter
            // child. FromCorner with ShadingUp skips the focus position.
            if ((gradient.ShadingStyle == GradientShadingStyle.FromCorner && gradient.ShadingVariant != GradientShadingVariant.ShadingUp) ||
                (gradient.ShadingStyle == GradientShadingStyle.FromCenter))
            {
                if (gradient.ShadingStyle == GradientShadingStyle.FromCorner)
                {
                    if (gradient.ShadingVariant == GradientShadingVariant.ShadingDown)
                    {
                        c_VGR.WriteAttributeString("focusposition", "1");
                    }
                    else if (gradient.ShadingVariant == GradientShadingVariant.ShadingOut)
                    {
                        c_VGR.WriteAttributeString("focusposition", ",1");
                    }
                    else if (gradient.ShadingVariant == GradientShadingVariant.ShadingMiddle)
                    {
                        c_VGR.WriteAttributeString("focusposition", "1,1");
                    }
                }
                else
                {
                    c_VGR.WriteAttributeString("focusposition", ".5,.5");
                }
                c_VGR.WriteAttributeString("focussize", "");
            }

            if (gradient.ShadingStyle == GradientShadingStyle.FromCorner ||
                 (gradient.ShadingStyle == GradientShadingStyle.FromCenter && gradient.ShadingVariant == GradientShadingVariant.ShadingDown))
            {
                c_VGR.WriteStartElement("fill", "urn:schemas-microsoft-com:office:office");
                c_VGR.WriteAttributeString("ext", "view");
                c_VGR.WriteAttributeString("type", "gradientCenter");
                c_VGR.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a picture as a w:r with run properties and drawing content, chosen by c_YYW.
        /// Pictures already processed, pictures with zero or negative width or height, and every
        /// picture in a paragraph that holds a BookmarkStart named _PictureBullets are skipped.
        /// </summary>
        private void WritePicture(ParagraphItem item)
        {
            if (item.IsProcessed)
            {
                return;
            }

            bool hasBookmarkStart = false;
            // The bookmark is searched for in the whole paragraph, so its position relative to the
            // picture does not matter.
            foreach (ParagraphItem paragraphItem in item.OwnerParagraph.Items)
            {
                BookmarkStart start = paragraphItem as BookmarkStart;
                if (start != null && start.Name == "_PictureBullets")
                {
                    hasBookmarkStart = true;
                }
            }

            Picture picture = item as Picture;
            if (!hasBookmarkStart && picture.Width > 0 && picture.Height > 0)
            {
                c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                c_MB0(picture.c_BWW);
                if (picture.c_YYW)
                {
                    c_DK0(picture);
                }
                else
                {
                    c_EK0(picture);
                }
                c_VGR.WriteEndElement();
            }
        }

        /// <summary>
        /// Finds the image for a relationship id among the media files of the loaded package and
        /// loads it. It returns null when there is no package (c_CTX) or no matching file.
        /// </summary>
        private Picture GetMediaPicture(string relationId, KeptXmlItem writer)
        {
            if (writer.Document.c_CTX == null)
            {
                return null;
            }

            var pair = writer.c_WYA[relationId];
            string value = pair.Value.ToString();
            // Removing "media/" turns a target such as media/image1.png into image1.png, which is
            // the key used in the word/media/ folder.
            value = value.Replace("media/", null);
            PackageFolder mediaFolder = writer.Document.c_CTX.FindFolder("word/media/");
            if (mediaFolder != null && mediaFolder.Files.ContainsKey(value))
            {
                return LoadPicture(mediaFolder.Files[value]);
            }
            return null;
        }
        /// <summary>
        /// Reads the whole stream of a package file into memory and loads it as a new picture in
        /// this document.
        /// </summary>
        private Picture LoadPicture(PackageFile file)
        {
            int size = (int)file.c_ZCG.Length;
            byte[] bytes = new byte[size];
            // The position is set back to 0 first, so a stream left at its end by an earlier read
            // is still read from the start.
            file.c_ZCG.Position = 0;
            file.c_ZCG.Read(bytes, 0, size);
            Picture picture = new Picture(c_U7Q);
            picture.LoadImage(bytes);
            return picture;
        }
    }
}
